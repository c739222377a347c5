/*
 * Row shape for a logged exception: a timestamp used by range queries, plus message and origin
 * text.
 */
using System;

namespace LormeBex.Repository
{
    public class ExceptionModel
    {
        # region Properties

        public DateTime TimeStamp { get; set; }

        public string ExceptionMessage { get; set; }

        public string ExceptionOrigin { get; set; }

        # endregion
    }
}
