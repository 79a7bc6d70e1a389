/*
 * Builds the VIP requests under the base path: three GETs for status, config and tier bonuses, and
 * one POST. Each request is wrapped in a typed Transaction for the caller to run.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Controllers
{
    public class VIPNetworkController : ApiController
    {
        public VIPNetworkController(string path) : base(path)
        {
        }

        public Transaction<VIPStatus> GetStatus()
        {
            var request = RequestBuilder.Get(GetPath("currentstatus"));
            return new Transaction<VIPStatus>(request, null, true);
        }

        public Transaction<VIPConfig> GetConfig()
        {
            var request = RequestBuilder.Get(GetPath("config"));
            return new Transaction<VIPConfig>(request, null, true);
        }

        public Transaction<VIPBonuses> GetTierBonuses()
        {
            var request = RequestBuilder.Get(GetPath("tierbonuses"));
            return new Transaction<VIPBonuses>(request, null, true);
        }

        public Transaction<VIPEvent> GetEndOfStatus()
        {
            // Unlike the three reads, the end-of-status check is sent as a POST, and it carries no
            // body.
            var request = RequestBuilder.Post(GetPath("checkendofstatus"));
            return new Transaction<VIPEvent>(request, null, true);
        }
    }
}
