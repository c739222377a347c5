/*
 * Defines a segmented control as a container of options plus a selected value and color.
 * SegmentedControl keeps its options in Children. It exposes SelectedValue and SelectedColor as
 * plain properties whose setters raise ValueChanged and ColorChanged. Each option is a View with
 * bindable Text and Tag strings.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    public class SegmentedControl : View, IViewContainer<SegmentedControlOption>
    {
        string selectedValue;
        Color selectedColor;

        /// <summary>
        /// Settable list of options, created empty by the constructor.
        /// </summary>
        public IList<SegmentedControlOption> Children { get; set; }
        public SegmentedControl()
        {
            Children = new List<SegmentedControlOption>();
        }

        public string SelectedValue
        {
            get { return selectedValue; }
            // Raises ValueChanged on every assignment, including one that repeats the current
            // value. The new value is stored before handlers run, so they read it.
            set
            {
                selectedValue = value;

                if (this.ValueChanged != null)
                {
                    this.ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        public Color SelectedColor
        {
            get { return selectedColor; }
            // Same pattern as SelectedValue: the value is stored first, then ColorChanged fires on
            // each set.
            set
            {
                selectedColor = value;

                if (this.ColorChanged != null)
                {
                    this.ColorChanged(this, EventArgs.Empty);
                }
            }
        }

        public delegate void ColorChangedEventHandler(object sender, EventArgs e);
        public event ColorChangedEventHandler ColorChanged;

        public delegate void ValueChangedEventHandler(object sender, EventArgs e);
        public event ValueChangedEventHandler ValueChanged;
    }

    public class SegmentedControlOption : View
    {
        /// <summary>
        /// Both properties default to the empty string, so Text and Tag read "" until set, not
        /// null.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create<SegmentedControlOption, string>(p => p.Text, "");
        public static readonly BindableProperty TagProperty = BindableProperty.Create<SegmentedControlOption, string>(p => p.Tag, "");

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public string Tag
        {
            get { return (string)this.GetValue(TagProperty); }
            set { this.SetValue(TagProperty, value); }
        }
    }
}
