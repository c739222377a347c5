/*
 * Contract with a single method that updates menu visibility on request.
 */
namespace LormeBex.Helper.Common
{
    public interface IMenuVisiblityHandler
    {
        void SetMenuVisiblity();
    }
}
