/*
 * Wraps one DeviceTelemetryModel with an online flag and a flag that marks the data as SignalR
 * data.
 */
using Torlalor.PowerCommand.MobileClient.Models;

namespace LormeBex.Model
{
    public class SignalRDataModel
    {
        public bool IsOnline { get; set; }

        /// <summary>
        /// Starts as true, so a new instance counts as SignalR data until the flag is set
        /// otherwise.
        /// </summary>
        bool isSignalData = true;
        public bool IsSignalRData
        {
            get { return isSignalData; }
            set
            {
                isSignalData = value;
            }
        }

        public DeviceTelemetryModel Telemetry { get; set; }
    }

    
}
