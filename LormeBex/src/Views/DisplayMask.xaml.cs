/*
 * Shows a panel with a title, message, optional image and optional action button inside a
 * Xamarin.Forms view. Each value is a bindable property stored through GetValue and SetValue. Only
 * DisplayMaskData has a change callback: assigning a model copies all of its fields straight onto
 * the named XAML elements in one step. The other properties only hold their values in this code.
 * The button starts hidden until a model turns it on.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using LormeBex.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LormeBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayMask : ContentView
    {
        public DisplayMask()
        {
            InitializeComponent();
            // This runs after InitializeComponent because the button element exists only once the
            // XAML is loaded; it stays hidden until a DisplayMaskData model sets
            // ActionButtonVisible to true.
            button.IsVisible = false;
        }
        /// <summary>
        /// Two-way by default, so a binding to Title also writes changes made on the control back
        /// to its source; the default is null.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: nameof(Title),
            returnType: typeof(string),
            declaringType: typeof(DisplayMask),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set
            {
                SetValue(TitleProperty, value);
                // SetValue already raises PropertyChanged when the value changes; this call raises
                // it again on every set, even when the value is the same, and each setter below
                // follows the same pattern.
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// No defaultValue is given, so Message is null until set, as are ImageSource and
        /// ActionButtonText.
        /// </summary>
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(
            propertyName: nameof(Message),
            returnType: typeof(string),
            declaringType: typeof(DisplayMask),
            defaultBindingMode: BindingMode.TwoWay);

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set
            {
                SetValue(MessageProperty, value);
                OnPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// Defaults to false. In the code here, button.IsVisible is set by the constructor and the
        /// DisplayMaskData callback, not by this property's setter.
        /// </summary>
        public static readonly BindableProperty ActionButtonVisibleProperty = BindableProperty.Create(
            propertyName: nameof(ActionButtonVisible),
            returnType: typeof(bool),
            declaringType: typeof(DisplayMask),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public bool ActionButtonVisible
        {
            get { return (bool)GetValue(ActionButtonVisibleProperty); }
            set
            {
                SetValue(ActionButtonVisibleProperty, value);
                OnPropertyChanged(nameof(ActionButtonVisible));
            }
        }

        public static readonly BindableProperty ImageVisibleProperty = BindableProperty.Create(
          propertyName: nameof(ImageVisible),
          returnType: typeof(bool),
          declaringType: typeof(DisplayMask),
          defaultValue: false,
          defaultBindingMode: BindingMode.TwoWay);

        public bool ImageVisible
        {
            get { return (bool)GetValue(ImageVisibleProperty); }
            set
            {
                SetValue(ImageVisibleProperty, value);
                OnPropertyChanged(nameof(ImageVisible));
            }
        }

        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            propertyName: nameof(ImageSource),
            returnType: typeof(string),
            declaringType: typeof(DisplayMask),
            defaultBindingMode: BindingMode.TwoWay);

        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set
            {
                SetValue(ImageSourceProperty, value);
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        public static readonly BindableProperty ActionButtonTextProperty = BindableProperty.Create(
            propertyName: nameof(ActionButtonText),
            returnType: typeof(string),
            declaringType: typeof(DisplayMask),
            defaultBindingMode: BindingMode.TwoWay);

        public string ActionButtonText
        {
            get { return (string)GetValue(ActionButtonTextProperty); }
            set
            {
                SetValue(ActionButtonTextProperty, value);
                OnPropertyChanged(nameof(ActionButtonText));
            }
        }

        /// <summary>
        /// The propertyChanged callback makes this the property that drives the visible content; it
        /// fires after the stored value changes and receives the old and new models.
        /// </summary>
        public static readonly BindableProperty DisplayMaskDataProperty = BindableProperty.Create(
            propertyName: nameof(DisplayMaskData),
            returnType: typeof(DisplayMaskModel),
            declaringType: typeof(DisplayMask),
            defaultBindingMode: BindingMode.TwoWay,
           propertyChanged: PropertyChanged);

        public DisplayMaskModel DisplayMaskData
        {
            get { return (DisplayMaskModel)GetValue(DisplayMaskDataProperty); }
            set
            {
                SetValue(DisplayMaskDataProperty, value);
                OnPropertyChanged(nameof(DisplayMaskData));
            }
        }
        /// <summary>
        /// Copies a newly assigned model onto the child elements. A null model returns without any
        /// change, so the previous texts, image and button stay on screen.
        /// </summary>
        static void PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Any exception from the casts or assignments is caught and discarded, so a failure
            // partway leaves the earlier fields applied and the rest unchanged.
            try
            {
                DisplayMask control = (DisplayMask)bindable;
                DisplayMaskModel objectSpecific = (DisplayMaskModel)newValue;

                if (objectSpecific != null)
                {
                    // The message background is set to white every time a non-null model is
                    // applied.
                    control.messageBack.BackgroundColor = Color.White;
                    control.titleText.Text = objectSpecific.Title;
                    control.messageText.Text = objectSpecific.Message;
                    control.image.Source = objectSpecific.ImageSource;
                    control.button.Text = objectSpecific.ActionButtonText;
                    control.image.IsVisible = objectSpecific.ImageVisible;
                    control.button.IsVisible = objectSpecific.ActionButtonVisible;
                    // A new Command is built on each assignment and replaces the previous one; it
                    // wraps the model's ActionButtonAction, so tapping the button invokes that
                    // delegate.
                    control.button.Command = new Command(objectSpecific.ActionButtonAction);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
