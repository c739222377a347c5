/*
 * Describes a transfer switch's state: whether each of two sources is available and connected,
 * held as integers, plus a control state and status text as strings. Each property only reads and
 * writes its backing field, with no checks and no change notification. Any integer is accepted,
 * and nothing ties the two strings to the four integer values.
 */
namespace LormeBex.Model
{
   public class TransferSwitchControlStateModel
    {
        int _source1available;
        public int Source1Available
        {
            get { return _source1available; }
            set { _source1available = value; }
        }

        int _source1Connected;
        public int Source1Connected
        {
            get { return _source1Connected; }
            set { _source1Connected = value; }
        }

        int _source2Available;
        public int Source2Available
        {
            get { return _source2Available; }
            set { _source2Available = value; }
        }

        int _source2Connected;
        public int Source2Connected
        {
            get { return _source2Connected; }
            set { _source2Connected = value; }
        }

        string _transferSwitchControlState;
        public string TransferSwitchControlState
        {
            get { return _transferSwitchControlState; }
            set { _transferSwitchControlState = value; }
        }

        string _transferSwitchStatusText;
        public string TransferSwitchStatusText
        {
            get { return _transferSwitchStatusText; }
            set { _transferSwitchStatusText = value; }
        }

    }
}
