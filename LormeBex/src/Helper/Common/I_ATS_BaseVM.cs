/*
 * Contract for a transfer switch view model. It holds busy, header, error and update-time state, a
 * refresh command, a network service and the asset id. It also exposes three bindable task
 * wrappers, each paired with a loader method.
 */
using LormeBex.Model;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using LormeBex.CustomControl;
using Torlalor.PowerCommand.MobileClient.Models;
using Torlalor.PowerCommand.MobileClient;
using LormeBex.Helper.ResourceData;
using LormeBex.Helper.Enum;
using LormeBex.Helper.DependencyInterface;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Concurrent;
using GalaSoft.MvvmLight;

namespace LormeBex.Helper.Common
{
    public interface I_ATS_BaseVM
    {
        bool IsBusy { get; set; }

        Command RefreshCommand { get; }

        INetwork DeviceNetwork { get; set; }

        string ErrorHeader { get; set; }

        string Header { get; set; }

        string ErrorText { get; set; }

        bool IsErrorVisible { get; set; }

        string UpdateTime { get; set; }

        Guid AssetId { get; set; }

        /// <summary>
        /// These three NotifyTaskCompletion properties use the same collection types the three
        /// loaders below return, so a loader's Task can be wrapped and assigned straight to them.
        /// </summary>
        NotifyTaskCompletion<ObservableCollection<DataAlternatorItemDetail>> SwitchLoadSourceData { get; set; }

        NotifyTaskCompletion<ObservableCollection<AssetDataAnnunciatorItemDetail>> TransferSwitchAnnunciator { get; set; }

        NotifyTaskCompletion<ObservableCollection<AssetDataEngineItemDetail>> TransferSwitchSourceStatusItemDetailList { get; set; }

        /// <summary>
        /// SignalRData is optional and defaults to null, as in the other two loaders.
        /// </summary>
        Task<ObservableCollection<DataAlternatorItemDetail>> SwitchLoadSourceDataFunc(SwitchDataType switchDataType, SignalRDataModel SignalRData = null);

        Task<ObservableCollection<AssetDataAnnunciatorItemDetail>> LoadAnnunciatorData(SignalRDataModel SignalRData = null);

        Task<ObservableCollection<AssetDataEngineItemDetail>> LoadSourceStatusData(SignalRDataModel SignalRData = null);

        /// <summary>
        /// Returns the SignalR hub Subscription produced for the given asset id.
        /// </summary>
        Task<Microsoft.AspNet.SignalR.Client.Hubs.Subscription> OpenAsset(Guid assetId);
    }
}
