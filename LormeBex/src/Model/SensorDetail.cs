/*
 * Property name and value pair for a sensor, both strings, with plain field-backed accessors and
 * no change notification.
 */
namespace LormeBex.Model
{
    public class SensorDetail
    {
        private string _sensorProperty;

        public string SensorProperty
        {
            get { return _sensorProperty; }
            set { _sensorProperty = value; }
        }
        private string _sensorValue;

        public string SensorValue
        {
            get { return _sensorValue; }
            set { _sensorValue = value; }
        }

    }
}
