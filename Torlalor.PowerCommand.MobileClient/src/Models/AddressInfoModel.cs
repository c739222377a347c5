/*
 * Postal address with two street lines, city, state, zip code and optional coordinates. The text
 * fields are plain field-backed properties with no validation or change notification. Latitude and
 * Longitude are nullable, so a missing coordinate is null rather than zero.
 */
namespace Torlalor.PowerCommand.MobileClient.Models
{
    public class AddressInfoModel
    {
        private string _city;
        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        private string _state;
        public string State
        {
            get { return _state; }
            set { _state = value; }
        }

        private string _line2;
        public string Line2
        {
            get { return _line2; }
            set { _line2 = value; }
        }

        private string _line1;
        public string Line1
        {
            get { return _line1; }
            set { _line1 = value; }
        }

        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }

        private string _zipCode;
        public string ZipCode
        {
            get { return _zipCode; }
            set { _zipCode = value; }
        }
    }
}
