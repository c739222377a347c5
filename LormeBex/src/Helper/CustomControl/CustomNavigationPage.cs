using LormeBex.Helper.Common;
using System;
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    /// <summary>
    /// This class is navigation page that adds the common menu item to the navigation bar
    /// </summary>
    public class CustomNavigationPage : NavigationPage
    {
        /// <summary>
        /// It is custom navigation page and we are passing the root page
        /// </summary>
        /// <param name="content">type of page </param>
        public CustomNavigationPage(Page content)
            : base(content)
        {
            //Added common code to be applied for menu on navigation bar
            ToolbarItem hamburgerMenuItem = new ToolbarItem(GetResourceData.GetResourceValueFromAppData("Menu"), "MenuHamburgerIcon.png", () =>
            {
                // Every page shown in this navigation stack must implement IMenuVisiblityHandler
                // for the menu item to do anything.
                GenerateAction();
            })
            {
                // The same localized "Menu" value is used for the caption, text and name.
                Priority = 2,
                AutomationId = "appMenuId",
                Order = ToolbarItemOrder.Primary,
                Text = GetResourceData.GetResourceValueFromAppData("Menu"),
                Name = GetResourceData.GetResourceValueFromAppData("Menu")
            };
            ToolbarItems.Add(hamburgerMenuItem);

            // Notifies the app every time a page is popped from this stack.
            this.Popped += App.AppModalPopped;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Asks the current page to switch its menu visibility; pages that do not implement the
        /// handler make the cast fail, and the failure is swallowed, so the tap does nothing.
        /// </summary>
        private void GenerateAction()
        {
            try
            {
                ((IMenuVisiblityHandler)CurrentPage).SetMenuVisiblity();
            }
            catch (Exception ex)
            {
            }
        }
    }
}
