/*
 * Two views let the user pick one of four language rows, and both keep the choice in the static
 * LanguageSettings.SelectedIndex, where -1 means nothing is chosen. A tap on a row parses the
 * row's string parameter into an index and passes it to OnOptionClicked. That method builds a
 * one-hot flag array, shows the matching checkmark image and records in App.IsLanguageChanged
 * whether the choice differs from the stored one. It also registers resetLanguage in
 * App.delegatedMethod so the index can later be put back. The page sends the reload message as
 * soon as a new row is picked, while the view waits for its OK button.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.CustomControl;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LormeBex.Views
{
    public partial class LanguageSettings : ContentPage, IMenuVisiblityHandler
    {
        #region Properties

        /// <summary>
        /// Being static, this index outlives each page instance and is shared with
        /// LanguageSettingsView; the code treats -1 as no selection and 0 to 3 as the English,
        /// Spanish, French and Portuguese rows.
        /// </summary>
        public static int SelectedIndex { get; set; }

        #endregion

        /// <summary>
        /// Set only when the page opens with no selection, and read by resetLanguage to decide
        /// between clearing the choice and restoring an earlier one.
        /// </summary>
        private bool IsFirstLogin;

        #region Constructor

        public LanguageSettings()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");

            try
            {
                // An existing choice is only redrawn (isSettingUI true), so opening the page
                // neither sends the reload message nor touches App.IsLanguageChanged.
                if (LanguageSettings.SelectedIndex != -1)
                {
                    this.OnOptionClicked(LanguageSettings.SelectedIndex, true);
                }
                else
                {
                    this.IsFirstLogin = true;
                }

                // Each row carries its index as a string, for example "2" for French, which
                // Int32.Parse turns into the option number.
                stackEnglish.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    CommandParameter = "0",
                    Command = new Command(async (CommandParameter) => await this.OnOptionClicked(Int32.Parse(CommandParameter.ToString())))
                });
                stackSpanish.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    CommandParameter = "1",
                    Command = new Command(async (CommandParameter) => await this.OnOptionClicked(Int32.Parse(CommandParameter.ToString())))
                });
                stackFrench.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    CommandParameter = "2",
                    Command = new Command(async (CommandParameter) => await this.OnOptionClicked(Int32.Parse(CommandParameter.ToString())))
                });
                stackPortugues.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    CommandParameter = "3",
                    Command = new Command(async (CommandParameter) => await this.OnOptionClicked(Int32.Parse(CommandParameter.ToString())))
                });
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// On a first login the index goes back to -1, which hides every checkmark; otherwise it
        /// becomes oldIndex. In both cases the redraw is UI-only, so no reload message is sent.
        /// </summary>
        private void resetLanguage(int oldIndex)
        {
            if (IsFirstLogin)
            {
                LanguageSettings.SelectedIndex = -1;
            }
            else
            {
                LanguageSettings.SelectedIndex = oldIndex;
            }

            this.OnOptionClicked(LanguageSettings.SelectedIndex, true);
        }

        private async Task OnOptionClicked(int option, bool isSettingUI = false)
        {
            // The array has five slots but only four images read it, and an option outside 0 to 4
            // leaves every flag false; for example, -1 gives all four checkmarks hidden.
            var istrue = new bool[5];
            if (option > -1 && option < 5)
            {
                istrue[option] = true;
            }

            // The UI-only path leaves SelectedIndex and App.IsLanguageChanged as they are.
            if (isSettingUI)
            {
                this.setImages(istrue, true);
            }
            else if (LanguageSettings.SelectedIndex != option)
            {
                // The new index is stored before setImages posts the reload message, so anything
                // reacting to the message sees the new choice. Tapping the row that is already
                // selected sets App.IsLanguageChanged to false instead.
                LanguageSettings.SelectedIndex = option;

                App.delegatedMethod = new Action<int>(resetLanguage);

                setImages(istrue);
                App.IsLanguageChanged = true;
            }
            else
            {
                App.IsLanguageChanged = false;
            }
        }

        /// <summary>
        /// isSettingUI is passed only by the UI-only refreshes, which skip the App.ReLoad message;
        /// every other call from this page sends it.
        /// </summary>
        private void setImages(bool[] array, bool isSettingUI = false)
        {
            // The images and the message are posted together to the main thread, so the message
            // goes out only after the checkmarks have been updated.
            Device.BeginInvokeOnMainThread(new Action(() =>
            {
                image0.IsVisible = array[0];
                image1.IsVisible = array[1];
                image2.IsVisible = array[2];
                image3.IsVisible = array[3];

                if (!isSettingUI)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new LanguageSettingsMessage(App.ReLoad));
                }
            }));
        }
        /// <summary>
        /// Meets IMenuVisiblityHandler with no effect on this page.
        /// </summary>
        public void SetMenuVisiblity()
        {
        }
        #endregion
    }

    public partial class LanguageSettingsView : ContentView
    {
        /// <summary>
        /// Same role as in the page: decides what resetLanguage restores.
        /// </summary>
        private bool IsFirstLogin;

        #region Constructor

        public LanguageSettingsView()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");

            try
            {
                if (LanguageSettings.SelectedIndex != -1)
                {
                    this.OnOptionClicked(LanguageSettings.SelectedIndex, true);
                }
                else
                {
                    this.IsFirstLogin = true;
                }

                stackEnglish.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    CommandParameter = "0",
                    Command = new Command(async (CommandParameter) => await this.OnOptionClicked(Int32.Parse(CommandParameter.ToString())))
                });
                stackSpanish.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    CommandParameter = "1",
                    Command = new Command(async (CommandParameter) => await this.OnOptionClicked(Int32.Parse(CommandParameter.ToString())))
                });
                stackFrench.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    CommandParameter = "2",
                    Command = new Command(async (CommandParameter) => await this.OnOptionClicked(Int32.Parse(CommandParameter.ToString())))
                });
                stackPortugues.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    CommandParameter = "3",
                    Command = new Command(async (CommandParameter) => await this.OnOptionClicked(Int32.Parse(CommandParameter.ToString())))
                });
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Functions

        private void resetLanguage(int oldIndex)
        {
            if (IsFirstLogin)
            {
                LanguageSettings.SelectedIndex = -1;
            }
            else
            {
                LanguageSettings.SelectedIndex = oldIndex;
            }

            this.OnOptionClicked(LanguageSettings.SelectedIndex, true);
        }

        private async Task OnOptionClicked(int option, bool isSettingUI = false)
        {
            // Any call enables OK, including the redraw done at construction when a choice already
            // exists.
            oKButton.IsEnabled = true;
            var istrue = new bool[5];
            if (option > -1 && option < 5)
            {
                istrue[option] = true;
            }

            if (isSettingUI)
            {
                // In this view setImages only shows the checkmarks and never sends the reload
                // message; reloading waits for the OK button.
                this.setImages(istrue);
            }
            else if (LanguageSettings.SelectedIndex != option)
            {
                LanguageSettings.SelectedIndex = option;

                App.delegatedMethod = new Action<int>(resetLanguage);

                setImages(istrue);
                App.IsLanguageChanged = true;
            }
            else
            {
                App.IsLanguageChanged = false;
            }
        }

        private void setImages(bool[] array, bool isSettingUI = false)
        {
            Device.BeginInvokeOnMainThread(new Action(() =>
            {
                image0.IsVisible = array[0];
                image1.IsVisible = array[1];
                image2.IsVisible = array[2];
                image3.IsVisible = array[3];
            }));
        }

        #endregion

        /// <summary>
        /// With no selection this does nothing. A changed selection sends ReLoadFromLanguagePopUp.
        /// An unchanged one runs the pending App.LanguagePopUpMethod, applies the language, and
        /// then clears the callback so it cannot run twice.
        /// </summary>
        private void oKButton_Clicked(object sender, EventArgs e)
        {
            if (LanguageSettings.SelectedIndex != -1)
            {
                if (App.IsLanguageChanged)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new LanguageSettingsMessage(App.ReLoadFromLanguagePopUp));
                }
                else
                {
                    App.LanguagePopUpMethod?.Invoke();
                    App.Changelanguage();
                    App.LanguagePopUpMethod = null;
                }
            }
        }
    }
}
