/*
 * Empty base class shared by VIPConfig, VIPEvent, VIPStatus and VIPTier, so all four can be
 * handled as one type.
 */
namespace DorveRo.Network.Models
{
    public class VIPModel
    {
        public VIPModel() { }
    }
}
