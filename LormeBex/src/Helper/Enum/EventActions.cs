/*
 * Lists analytics action values for login, account type, language, units, contact, commands and
 * their results.
 */
namespace LormeBex.Helper.Enum
{
    public enum EventActions
    {
        FORCE_LOGIN,
        SILENT_LOGIN,
        Logged_IN,
        TYPE_TORLALOR,
        TYPE_COLA,
        SUCCESS,
        FAILED,
        /// <summary>
        /// Five language values are declared together on one line.
        /// </summary>
        English, Portuguese, Chinese, French, Spanish,
        Changed,
        Metric,
        Imperial,
        CALL,
        EMAIL,
        START,
        STOP,
        FAULT_RESET,
        ACKNOWLEDGEMENT
    }
}
