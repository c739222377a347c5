/*
 * Holds what is shown for one asset: site address and name, asset identity and kind, status,
 * control state, icons, image name and a visibility flag. Display strings and SourceIsVisible go
 * through ViewModelBase.Set, so changing them refreshes bound views. SiteAddress, ActualStatus,
 * AssetId, AssetKind, DeviceType, AssetType, Kind, SiteID and SiteName use plain setters and raise
 * no PropertyChanged. A view bound to one of these keeps the old value after a change.
 */
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.Helper.Enum;
using GalaSoft.MvvmLight;
using System;

namespace LormeBex.Model
{
    public class SingleAssetDetails : ViewModelBase
    {
        AddressInfoModel _siteAddress;
        public AddressInfoModel SiteAddress
        {
            get { return _siteAddress; }
            set { _siteAddress = value; }
        }

        string _assetIconState;
        public string AssetIconSetState
        {
            get { return _assetIconState; }
            set { Set(ref _assetIconState, value); }
        }

        string _automationId;
        public string AutomationId
        {
            get { return _automationId; }
            set { Set(ref _automationId, value); }
        }
        string _controlState;
        public string ControlState
        {
            get { return _controlState; }
            set { Set(ref _controlState, value); }
        }

        /// <summary>
        /// ActualStatus is kept apart from Status and does not notify, so setting it alone does not
        /// change what a binding to Status shows.
        /// </summary>
        string _actualStatus;
        public string ActualStatus
        {
            get { return _actualStatus; }
            set { _actualStatus = value; }
        }

        string _gensetType;
        public string GensetType
        {
            get { return _gensetType; }
            set { Set(ref _gensetType, value); }
        }

        string _status;
        public string Status
        {
            get { return _status; }
            set { Set(ref _status, value); }
        }

        string _assetName;
        public string AssetName
        {
            get { return _assetName; }
            set { Set(ref _assetName, value); }
        }

        Guid _assetId;
        public Guid AssetId
        {
            get { return _assetId; }
            set { _assetId = value; }
        }

        /// <summary>
        /// AssetKind is an enum, while Kind below is a string. The two are set independently, and
        /// nothing here keeps them in agreement.
        /// </summary>
        AssetKind _assetKind;
        public AssetKind AssetKind
        {
            get { return _assetKind; }
            set { _assetKind = value; }
        }

        private DeviceTypeModel _deviceType;
        public DeviceTypeModel DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        private AssetType _assetType;
        public AssetType AssetType
        {
            get { return _assetType; }
            set { _assetType = value; }
        }

        private string _Kind;
        public string Kind
        {
            get { return _Kind; }
            set { _Kind = value; }
        }

        string _assetImageName;
        public string AssetImageName
        {
            get { return _assetImageName; }
            set { Set(ref _assetImageName, value); }
        }

        bool _sourceIsVisible;
        public bool SourceIsVisible
        {
            get { return _sourceIsVisible; }
            set { Set(ref _sourceIsVisible, value); }
        }

        string _controlStateIcon;
        public string ControlStateIcon
        {
            get { return _controlStateIcon; }
            set { Set(ref _controlStateIcon, value); }
        }

        string _statusIcon;
        public string StatusIcon
        {
            get { return _statusIcon; }
            set { Set(ref _statusIcon, value); }
        }

        /// <summary>
        /// The property is spelled SiteID, unlike SiteId in the other models, so bindings and
        /// mappings must use this exact spelling.
        /// </summary>
        Guid _siteID;
        public Guid SiteID
        {
            get { return _siteID; }
            set { _siteID = value; }
        }

        private string _siteName;

        public string SiteName
        {
            get { return _siteName; }
            set { _siteName = value; }
        }
    }
}
