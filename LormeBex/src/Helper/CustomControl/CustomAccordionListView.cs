using System.Collections.Generic;
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    /// <summary>
    /// List view used for accordion style lists
    /// </summary>
    public class CustomAccordionListView : ListView
    {
        /// <summary>
        /// Initializes a new instance ofthe CustomAccordionListView class
        /// </summary>
        public CustomAccordionListView()
        {
        }
    }
}
