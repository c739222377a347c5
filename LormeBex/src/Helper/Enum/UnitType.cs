using System;

namespace LormeBex.Helper.Enum
{
    /// <summary>
    /// UnitType is used for control convertion, Metric 
    /// to Imperial or Imperial to Metric Unit conversion.
    /// </summary>
    public enum UnitType
    {
        Imperial, Metric
    }
}
