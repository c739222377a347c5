/*
 * On Android, each time this cell appears it strips its context actions and places the front layer
 * of a two-layer Grid. The layer returns to rest, or slides left to expose the back layer when the
 * cell is both ack-enabled and the one App.selIndex points to.
 */
using System;
using Xamarin.Forms;


namespace LormeBex.Helper.CustomControl
{
    public class CustomListViewItem : ViewCell
    {
        /// <summary>
        /// Read together with App.selIndex in OnAppearing to decide whether the front layer stays
        /// slid open.
        /// </summary>
        public bool IsAckEnabled
        {
            get;
            set;
        }


        readonly object syncLock = new object();

        public CustomListViewItem()
        {
            IsHighlightSelected = true;
        }

        public bool IsHighlightSelected
        {
            get;
            set;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                switch (Device.OS)
                {
                    case TargetPlatform.Android:
                        lock (this)
                        {
                            var cell = this;
                            // The casts assume View is a Grid with at least two Grid children;
                            // otherwise the exception is caught below and the cell is left
                            // unchanged.
                            var grid = (Grid)View;
                            var frontGrid = (Grid)grid.Children[0];
                            var backGrid = (Grid)grid.Children[1];
                            if (cell.ContextActions != null)
                            {
                                int count1 = cell.ContextActions.Count;
                                // Removes from the last index down so earlier indexes stay valid
                                // while items are removed.
                                for (int i = count1; i-- > 0;)
                                {
                                    cell.ContextActions.RemoveAt(i);
                                }
                            }

                            var ackButton = (Button)backGrid.Children[0];

                            if (!cell.IsAckEnabled && App.selIndex != cell.Id)
                            {
                                // Zero duration makes the move immediate. Mixed states, such as
                                // ack-enabled but not selected, match neither branch and leave the
                                // layer where it is.
                                frontGrid.TranslateTo(.5, 00, 0, Xamarin.Forms.Easing.Linear);
                            }
                            else if (cell.IsAckEnabled && App.selIndex == cell.Id)
                            {
                                frontGrid.TranslateTo(-110, 00, 0, Xamarin.Forms.Easing.Linear);//move front content to left side with animation
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
