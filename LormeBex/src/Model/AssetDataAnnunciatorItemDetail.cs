/*
 * Bindable row for one annunciator entry: automation id, status text, status title, LED colour
 * text and category. Every setter goes through ViewModelBase.Set, so each field raises
 * PropertyChanged on its own and a bound view refreshes per field.
 */
using GalaSoft.MvvmLight;

namespace LormeBex.Model
{
    public class AssetDataAnnunciatorItemDetail : ViewModelBase
    {
       
        public AssetDataAnnunciatorItemDetail()
        { }

        private string _automationId;
        public string AutomationId
        {
            get { return _automationId; }
            set { Set(ref _automationId, value); }
        }

        private string _status;
        public string AnnunciatorStatus
        {
            get { return _status; }
            set { Set(ref _status, value); }
        }

        private string _title;
        public string AnnunciatorStatusTitle
        {
            get { return _title; }
            set { Set(ref _title, value); }
        }

        private string _ledColor;
        public string LedColor
        {
            get { return _ledColor; }
            set { Set(ref _ledColor, value); }
        }
        private string _annunciatorCategory;
        public string AnnunciatorCategory
        {
            get { return _annunciatorCategory; }
            set { Set(ref _annunciatorCategory, value); }
        }

    }
}
