using LormeBex.Helper.Common;
using Xamarin.Forms;

namespace LormeBex.Helper.CustomControl
{
    /// <summary>
    /// Label with extra bindable properties for line height, font family, font size and font; this
    /// class only stores them and does not apply them itself.
    /// </summary>
    public class CustomLabel : Label
    {
        /// <summary>
        /// This property expose Localized Language dependent line height
        /// </summary>
        public static readonly BindableProperty LineHeightProperty = BindableProperty.Create<CustomLabel, float>(p => p.LineHeight, 0);

        /// <summary>
        /// This property expose Localized Language dependent font family
        /// </summary>
        public static readonly BindableProperty CustomFontFamilyProperty = BindableProperty.Create<CustomLabel, string>(p => p.CustomFontFamily, "");

        /// <summary>
        /// This property expose Localized Language dependent font size
        /// </summary>
        public static readonly BindableProperty CustomFontSizeProperty = BindableProperty.Create<CustomLabel, float>(p => p.CustomFontSize, 0f);

        /// <summary>
        /// This property expose Font value of Label
        /// </summary>
        public static readonly BindableProperty FontProperty = BindableProperty.Create("Font", typeof(Font), typeof(CustomLabel), new Font(), BindingMode.TwoWay, null, null, null, null, null);

        /// <summary>
        /// Gets or sets Localized Language dependent line height
        /// </summary>
        public float LineHeight
        {
            // Defaults to 0, so a label that never sets it reads back 0.
            get { return (float)GetValue(LineHeightProperty); }
            set { SetValue(LineHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets Localized Language dependent font family
        /// </summary>
        public string CustomFontFamily
        {
            // Defaults to an empty string rather than null.
            get { return (string)GetValue(CustomFontFamilyProperty); }
            set { SetValue(CustomFontFamilyProperty, value); }
        }

        /// <summary>
        /// Gets or sets Localized Language dependent font size
        /// </summary>
        public float CustomFontSize
        {
            // Defaults to 0f; a size of 0 here means it was never set.
            get { return (float)GetValue(CustomFontSizeProperty); }
            set { SetValue(CustomFontSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets Font property 
        /// </summary>
        public Font Font
        {
            // Font binds two way by default, so a value changed on the control is written back to
            // its source.
            get
            {
                return (Font)GetValue(FontProperty);
            }
            set
            {
                SetValue(FontProperty, value);
            }
        }
    }

}
