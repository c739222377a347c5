/*
 * Command sent to an asset. ArrowCommands sets CommandString and Properties, leaving Properties
 * null for commands without arguments and IsEnabled false.
 */
using System.CodeDom.Compiler;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Command Model
    ///</summary>
    public class CommandModel 
    {
        public virtual string CommandString { get; set; }
        public virtual PropertyModel[] Properties { get; set; }
        public virtual bool IsEnabled { get; set; }
    }
}
