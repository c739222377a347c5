namespace LormeBex.Helper.CustomControl
{
    /// <summary>
    /// Tells the transfer switch notifications that an event was acknowledged; carries nothing.
    /// </summary>
    class TransferSwitchAcknowledgedMessage
    {
    }
}
