/*
 * Plain pair of strings, an address and a device.
 */
namespace LormeBex.Model
{
   public class ItemDetail
    {
        public string Address { get; set; }
        public string Device { get; set; }
    }
}
