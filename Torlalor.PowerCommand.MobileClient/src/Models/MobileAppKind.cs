/*
 * App kinds valued as distinct powers of two: 1, 2, 4 and 8.
 */
namespace Torlalor.PowerCommand.MobileClient.Models
{
    public enum MobileAppKind
    {        
        Arrow = 1,
        Cirrus = 2,
        Android = 4,
        iOS = 8
    }
}
