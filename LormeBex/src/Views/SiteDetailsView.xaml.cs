/*
 * Reusable header view for a site or gen-set page. It shows the site's name, address and status,
 * offers a map link, and lists segment headers that open the events, assets or sensors pages.
 * Bindable properties carry the data in. SiteDetailsData and SegmentHeaderTemplateData have change
 * callbacks that push each new value straight into the named XAML controls. ArrowAssetData and
 * IsArrowGlobal are read only when a header is tapped. IsArrowGlobal decides whether the Events
 * header opens gen-set events for ArrowAssetData or site events for SiteDetailsData.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LormeBex.Model;
using LormeBex.Helper.CustomControl;
using System.Collections.ObjectModel;
using LormeBex.Helper;
using LormeBex.Helper.Enum;

namespace LormeBex.Views
{
    /// <summary>
    /// Site details view.
    /// </summary>
    public partial class SiteDetailsView : ContentView
    {
       

        /// <summary>
        /// This is used to bind site details data to custom control.
        /// </summary>
        public static readonly BindableProperty SiteDetailsDataProperty =
            BindableProperty.Create("SiteDetailsData", typeof(SiteDetails), typeof(SiteDetailsView), null, propertyChanged: SiteDetailsDataPropertyChanged);
      
        public SiteDetails SiteDetailsData
        {
            get { return (SiteDetails)GetValue(SiteDetailsDataProperty); }
            // Besides SetValue, the setter raises OnPropertyChanged by name. Setting the value
            // also runs SiteDetailsDataPropertyChanged through the bindable property.
            set { SetValue(SiteDetailsDataProperty, value); OnPropertyChanged("SiteDetailsData"); }
        }

        static void SiteDetailsDataPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SiteDetailsView)bindable;
            SiteDetails _data = (SiteDetails)newValue;
            // A null value leaves the labels showing whatever they held before.
            if (_data != null)
            {
                control.siteName.Text = _data.SiteName;
                control.siteAddress.Text = _data.Address;
                control.statusIcon.Source = _data.StatusIcon;
                control.statusText.Text = _data.SiteStatus;

            }

        }

        /// <summary>
        /// No change callback here: the value is only read when the Events header is tapped in
        /// arrow mode.
        /// </summary>
        public static readonly BindableProperty ArrowAssetDataProperty =
     BindableProperty.Create("ArrowAssetData", typeof(SingleAssetDetails), typeof(SiteDetailsView), null);
        public SingleAssetDetails ArrowAssetData
        {
            get { return (SingleAssetDetails)GetValue(ArrowAssetDataProperty); }
            set { SetValue(ArrowAssetDataProperty, value); OnPropertyChanged("ArrowAssetData"); }
        }
        
        public static readonly BindableProperty IsArrowGlobalProperty =
        BindableProperty.Create("IsArrowGlobal", typeof(bool), typeof(SiteDetailsView), false);
        /// <summary>
        /// Defaults to false, which is site mode. OnItemTapped uses it to choose the Events target
        /// and to decide whether missing site data blocks navigation.
        /// </summary>
        public bool IsArrowGlobal
        {
            get { return (bool)GetValue(IsArrowGlobalProperty); }
            set { SetValue(IsArrowGlobalProperty, value); OnPropertyChanged("IsArrowGlobal"); }
        }


        /// <summary>
        /// This is used to bind data to custom control which forms the segmented header
        /// </summary>
        public static readonly BindableProperty SegmentHeaderTemplateDataProperty =
        BindableProperty.Create("SegmentHeaderTemplateData", typeof(ObservableCollection<HeaderTemplate>), typeof(SiteDetailsView), null, propertyChanged: SegmentHeaderTemplateDataPropertyChanged);

        public ObservableCollection<HeaderTemplate> SegmentHeaderTemplateData
        {
            get { return (ObservableCollection<HeaderTemplate>)GetValue(SegmentHeaderTemplateDataProperty); }
            set { SetValue(SegmentHeaderTemplateDataProperty, value); OnPropertyChanged("SegmentHeaderTemplateData"); }
        }

        static void SegmentHeaderTemplateDataPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var _control = (SiteDetailsView)bindable;
            ObservableCollection<HeaderTemplate> _data = (ObservableCollection<HeaderTemplate>)newValue;
            // The collection becomes the list's source directly, so later adds and removes in it
            // show up in the header list. A null value empties the list.
            _control.listview.ItemsSource = _data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:LormeBex.Views.SiteDetailsView"/> class.
        /// </summary>
        public SiteDetailsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// MAp icon clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void MapIconClicked(object sender, EventArgs e)
        {
            // Builds a latitude,longitude pair formatted with the current culture. For example,
            // 12.5 and 77.25 give "12.5,77.25" in an invariant-style culture, and this becomes the
            // map query.
            var location = string.Format("{0},{1}", SiteDetailsData.SiteAddress.Latitude, SiteDetailsData.SiteAddress.Longitude);
            
            var appleUrl = string.Format("http://maps.apple.com/maps?q=" + location);
            var googleUrl = string.Format("http://maps.google.com/maps?q=" + location);
            
            // iOS opens the Apple maps link and Android the Google maps link. On any other
            // platform the tap does nothing.
            if (Device.OS == TargetPlatform.iOS)
            {
                Device.OpenUri(new Uri(appleUrl));
            }
            else if (Device.OS == TargetPlatform.Android)
            {   
                Device.OpenUri(new Uri(googleUrl));
            }
        }

        /// <summary>
        /// Raises the item tapped event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView lstView = sender as ListView;
            // The tapped header is read from SelectedItem, then the selection is cleared so the
            // same header can be tapped again.
            HeaderTemplate selectedItem = lstView.SelectedItem as HeaderTemplate;
            lstView.SelectedItem = null;
            // In site mode nothing opens until SiteDetailsData is set. In arrow mode this check is
            // skipped.
            if (!IsArrowGlobal && SiteDetailsData == null)
                return;

            // HeaderTag picks the page to open. Tags other than Events, Assets and Sensors do
            // nothing.
            switch (selectedItem.HeaderTag)
            {
                case "Events":
                    // Events opens the site events in site mode, and otherwise the gen-set events
                    // for ArrowAssetData. If that is null too, nothing opens.
                    if (!IsArrowGlobal && SiteDetailsData != null)
                    {
                        await this.Navigation.PushAsync(new SingleSiteAssetsEvents(SiteDetailsData));
                        listview.SelectedItem = null;
                    }
                    else if (ArrowAssetData != null)
                    {
                        await this.Navigation.PushAsync(new GenSetEvents(ArrowAssetData, true));
                        listview.SelectedItem = null;
                    }
                    break;
                case "Assets":
                    // Assets and Sensors always use SiteDetailsData, whatever the mode.
                    await this.Navigation.PushAsync(new SingleSiteAssetsDetail(SiteDetailsData));
                    listview.SelectedItem = null;
                    break;
                case "Sensors":
                    // The sensors page is opened with IsArrow false, so it loads site sensors
                    // rather than gen-set data.
                    await this.Navigation.PushAsync(new SingleSiteAssetsSensors(SiteDetailsData, false));
                    listview.SelectedItem = null;
                    break;
            }
        }
    }
}
