/*
 * Contract for a message carrying both text and a NavigationPageEnum value.
 */
using System;

namespace LormeBex.Helper.Common
{
    public interface ICustomMessage
    {
        string Message { get; set; }
        LormeBex.Helper.Enum.NavigationPageEnum MessageAsEnum { get; set; }

    }
}
