using System.CodeDom.Compiler;
using System;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    ///<summary>
    /// Task Model Asset Exercise Schedule Result
    ///</summary>
    public class AssetExerciseScheduleResult 
    {
        public virtual AssetExerciseScheduleResultType Type { get; set; }

        /// <summary>
        /// This is null when no command was issued for the result.
        /// </summary>
        public virtual Nullable<Guid> CommandId { get; set; }
    }
}
