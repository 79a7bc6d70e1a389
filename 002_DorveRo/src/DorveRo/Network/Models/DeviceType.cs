/*
 * Two device form factors, where Phone is zero and so the default.
 */
namespace DorveRo.Network.Models
{
    public enum DeviceType
    {
        Phone,
        Tablet
    }
}
