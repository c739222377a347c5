/*
 * Contract with a single method that forces OnAppearing to run on a page.
 */
namespace LormeBex.Helper.Common
{
    public interface IPageUtil
    {
        void ForceOnAppearing();
    }
}
