/*
 * Lists four API environments, numbered 0 (Production) through 3 (Local).
 */
namespace Torlalor.PowerCommand.MobileClient
{
    public enum APIEnvironment
    {
        Production,
        QA,
        Dev,
        Local
    }
}
