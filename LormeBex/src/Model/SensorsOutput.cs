/*
 * Output row holding name, status and navigation arrow text.
 */
namespace LormeBex.Model
{
    public class SensorsOutput
    {
        public string OutputName { get; set; }
        public string OutputStatus { get; set; }
        public string NavigationArrow { get; set; }
    }
}
