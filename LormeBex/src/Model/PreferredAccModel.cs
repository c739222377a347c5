/*
 * One account entry in a preference list: a serial number, a Guid, a name and flags. AccountName,
 * IsSelected and IsNewlySelected raise PropertyChanged through ViewModelBase.Set, so bound
 * controls update. SNo, Id and ManageAccount are plain auto-properties.
 */
using System;
using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace LormeBex.Model
{
    public class PreferredAccModel : ViewModelBase
    {
        public int SNo { get; set; }
        public Guid Id { get; set; }
        private string accountName;
        public string AccountName
        {
            get { return accountName; }
            set { Set(ref accountName, value); }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { Set(ref isSelected, value); }
        }

        private bool isNewlySelected;
        public bool IsNewlySelected
        {
            get { return isNewlySelected; }
            set { Set(ref isNewlySelected, value); }
        }

        public bool ManageAccount { get; set; }
    }
}
