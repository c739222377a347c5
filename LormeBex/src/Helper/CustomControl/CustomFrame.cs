/*
 * Frame that recolors its own background when tapped, via a tap recognizer attached in the
 * constructor.
 */
using System;
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class CustomFrame : Frame
    {
        public CustomFrame()
        {
            var FrameTap = new TapGestureRecognizer();
            FrameTap.Tapped += FrameTapped;
            this.GestureRecognizers.Add(FrameTap);
        }
        /// <summary>
        /// The new color stays after the tap; nothing here restores it.
        /// </summary>
        void FrameTapped(object sender, System.EventArgs e)
        {
            (sender as CustomFrame).BackgroundColor = Color.FromHex("#4f7091");
        }
    }
}
