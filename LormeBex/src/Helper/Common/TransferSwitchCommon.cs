/*
 * Maps an asset's latest telemetry to one of sixteen transfer switch control states.
 * GetTransferSwitchControlState picks an extended annunciator property by asset kind and the
 * IsPs0600 flag. It splits that property's comma-separated value into tokens and turns the
 * recognised tokens into four 0/1 flags. It then returns the entry in the table built by
 * GetControlStateCombinations whose flags all match. The table is rebuilt on every call, and its
 * resource text is fetched again each time.
 */
using Torlalor.PowerCommand.MobileClient.Models;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using System.Collections.Generic;
using System.Linq;

namespace LormeBex.Helper.Common
{
    public class TransferSwitchCommon
    {
        /// <summary>
        /// Returns null when the asset, its LastTelemetry or its Properties is null, or when the
        /// chosen property is absent. Otherwise it returns the matching table entry itself,
        /// carrying its state key and resource text.
        /// </summary>
        public TransferSwitchControlStateModel GetTransferSwitchControlState(AssetDetailModel asset, bool IsPs0600)
        {
            if (asset == null || asset.LastTelemetry == null || asset.LastTelemetry.Properties == null)
                return null;

            var _controlStateList = new List<TransferSwitchControlStateModel>();

            // The list starts empty and is filled with all sixteen combinations before matching.
            GetControlStateCombinations(_controlStateList);

            PropertyModel ExtAnnunAtsProperty;
            // Assets that are not MasterControl, when IsPs0600 is false, use the property named by
            // GenSetData.NfpaExtended. All others use "ExtendedAnnunATS". Both lookups ignore case
            // and take the first property with that name.
            if (asset.AssetType.Kind != AssetKind.MasterControl && !IsPs0600)
                ExtAnnunAtsProperty = asset.LastTelemetry.Properties.FirstOrDefault((x) =>
                        x.Name.Equals(GenSetData.NfpaExtended, System.StringComparison.OrdinalIgnoreCase));
            else
                ExtAnnunAtsProperty = asset.LastTelemetry.Properties.FirstOrDefault((x) =>
                        x.Name.Equals("ExtendedAnnunATS", System.StringComparison.OrdinalIgnoreCase));

            if (ExtAnnunAtsProperty == null)
                return null;

            // Spaces are removed before splitting, so "a, b" and "a,b" both give the tokens "a"
            // and "b". An empty token, an unknown token or a repeated token leaves the flags
            // unchanged.
            var ListExtendedAnnunATS = ExtAnnunAtsProperty.Value.ToString().Replace(" ", "")
                .Split(',').ToList();

            // All four flags begin at the model's default value, and each is raised to 1 only by
            // its matching token.
            var controlState = new TransferSwitchControlStateModel();
            foreach (var ExtendedAnnunATS in ListExtendedAnnunATS)
            {
                // Tokens are compared without regard to case. Several tokens can set different
                // flags in a single pass.
                if (ExtendedAnnunATS.Equals(TransferSwitchData.NfpaExtendedSource1Available.ToString()
                    , System.StringComparison.OrdinalIgnoreCase))
                    controlState.Source1Available = 1;
                if (ExtendedAnnunATS.Equals(TransferSwitchData.NfpaExtendedSource1Connected.ToString()
                    , System.StringComparison.OrdinalIgnoreCase))
                    controlState.Source1Connected = 1;
                if (ExtendedAnnunATS.Equals(TransferSwitchData.NfpaExtendedSource2Available
                    , System.StringComparison.OrdinalIgnoreCase))
                    controlState.Source2Available = 1;
                if (ExtendedAnnunATS.Equals(TransferSwitchData.NfpaExtendedSource2Connected
                    , System.StringComparison.OrdinalIgnoreCase))
                    controlState.Source2Connected = 1;
            }

            // Example: tokens equal to NfpaExtendedSource1Available and
            // NfpaExtendedSource2Available give S1A=1, S2A=1, S1C=0, S2C=0. That matches the
            // NotConnectedAllAvailableIcon entry. The sixteen entries cover every 0/1 mix of the
            // four flags, so First finds a match whenever each flag starts at 0.
            var transferSwitchControlState = _controlStateList.Where((x) => x.Source1Available == controlState.Source1Available
                    && x.Source1Connected == controlState.Source1Connected
                    && x.Source2Available == controlState.Source2Available
                    && x.Source2Connected == controlState.Source2Connected).First();

            return transferSwitchControlState;
        }

        /// <summary>
        /// Appends one entry for each combination of Source1Available, Source2Available,
        /// Source1Connected and Source2Connected. Each entry carries a TransferSwitchData state
        /// value and localised text looked up by key through GetResourceData. No two entries share
        /// the same flags, so the order doesn't affect matching.
        /// </summary>
        void GetControlStateCombinations(List<TransferSwitchControlStateModel> _controlStateList)
        {
            // All flags 0: neither source is available or connected.
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 0,
                Source2Available = 0,
                Source1Connected = 0,
                Source2Connected = 0,
                TransferSwitchControlState = TransferSwitchData.NoneConnectedNoneAvailable.ToString(),
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("NoneConnectedNoneAvailableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 0,
                Source2Available = 0,
                Source1Connected = 0,
                Source2Connected = 1,
                TransferSwitchControlState = TransferSwitchData.S2ConnectedNoneAvailableIcon.ToString(),
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("S2connectedNoneAvailableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 0,
                Source2Available = 1,
                Source1Connected = 0,
                Source2Connected = 0,
                TransferSwitchControlState = TransferSwitchData.NotConnectedS2AvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("NotConnectedS2AvailableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 0,
                Source2Available = 1,
                Source1Connected = 0,
                Source2Connected = 1,
                TransferSwitchControlState = TransferSwitchData.S2ConnectedS2AvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("S2connectedS2availableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 0,
                Source2Available = 0,
                Source1Connected = 1,
                Source2Connected = 0,
                TransferSwitchControlState = TransferSwitchData.S1ConnectedNoneAvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("S1connectednoneavailableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 0,
                Source2Available = 0,
                Source1Connected = 1,
                Source2Connected = 1,
                TransferSwitchControlState = TransferSwitchData.AllConnectedNoneAvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("AllconnectednoneavailableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 0,
                Source2Available = 1,
                Source1Connected = 1,
                Source2Connected = 0,
                TransferSwitchControlState = TransferSwitchData.S1ConnectedS2AvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("S1connectedS2availableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 0,
                Source2Available = 1,
                Source1Connected = 1,
                Source2Connected = 1,
                TransferSwitchControlState = TransferSwitchData.AllConnectedS2AvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("AllConnectedS2AvailableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 1,
                Source2Available = 0,
                Source1Connected = 0,
                Source2Connected = 0,
                TransferSwitchControlState = TransferSwitchData.NotConnectedS1AvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("NotconnectedS1availableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 1,
                Source2Available = 0,
                Source1Connected = 0,
                Source2Connected = 1,
                TransferSwitchControlState = TransferSwitchData.S2ConnectedS1AvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("S2connectedS1availableText")
            });
            // Both sources are available and neither is connected, the entry reached in the worked
            // example above.
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 1,
                Source2Available = 1,
                Source1Connected = 0,
                Source2Connected = 0,
                TransferSwitchControlState = TransferSwitchData.NotConnectedAllAvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("NotConnectedallavailableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 1,
                Source2Available = 1,
                Source1Connected = 0,
                Source2Connected = 1,
                TransferSwitchControlState = TransferSwitchData.S2ConnectedAllAvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("S2CconnectedAllavailableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 1,
                Source2Available = 0,
                Source1Connected = 1,
                Source2Connected = 0,
                TransferSwitchControlState = TransferSwitchData.S1ConnectedS1AvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("S1ConnectedS1AvailableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 1,
                Source2Available = 0,
                Source1Connected = 1,
                Source2Connected = 1,
                TransferSwitchControlState = TransferSwitchData.AllConnectedS1AvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("AllconectedS1availableText")
            });
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 1,
                Source2Available = 1,
                Source1Connected = 1,
                Source2Connected = 0,
                TransferSwitchControlState = TransferSwitchData.S1ConnectedAllAvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("S1connectedallAvialbleText")
            });
            // All four flags set. Together with the fifteen entries above, this completes every
            // 0/1 combination.
            _controlStateList.Add(new TransferSwitchControlStateModel()
            {
                Source1Available = 1,
                Source2Available = 1,
                Source1Connected = 1,
                Source2Connected = 1,
                TransferSwitchControlState = TransferSwitchData.AllConnectedAllAvailableIcon,
                TransferSwitchStatusText = GetResourceData.GetResourceValueFromTransferSwitchData("AllConnectedAllavailableText")
            });
        }
    }
}
