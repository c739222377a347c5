using System.CodeDom.Compiler;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Property Model
    ///</summary>
    public class PropertyModel 
    {
        public virtual string Name { get; set; }
        /// <summary>
        /// Value is object-typed, so the serializer writes it with its runtime type, such as a
        /// DateTime, bool or int.
        /// </summary>
        public virtual object Value { get; set; }
    }
}
