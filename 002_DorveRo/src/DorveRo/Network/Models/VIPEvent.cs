/*
 * VIP model for one event: its type string, a decimal point change and a status object.
 */
namespace DorveRo.Network.Models
{
    public class VIPEvent : VIPModel
    {
        public VIPEvent() { }

        public string EventType { get; set; }
        public decimal VipPointsDelta { get; set; }
        public VIPStatus CurrentStatus { get; set; }

    }
}
