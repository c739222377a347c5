/*
 * Describes an overlay message: title and text, whether an action button and an image are shown,
 * the image source name, and the button caption with the Action to run.
 */
using System;

namespace LormeBex.Model
{
    public class DisplayMaskModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool ActionButtonVisible { get; set; }
        public bool ImageVisible { get; set; }
        public string ImageSource { get; set; }
        public string ActionButtonText { get; set; }
        public Action ActionButtonAction { get; set; }
    }
}
