/*
 * Reads the progressive jackpot state with a GET on "State" and returns the response as a
 * JackpotInfo.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Controllers
{
    public class ProgressiveController : ApiController
    {

        public ProgressiveController(string path) : base(path) { }

        public Transaction<JackpotInfo> GetProgressiveState()
        {
            var builder = RequestBuilder.Get(GetPath("State"));
            return new Transaction<JackpotInfo>(builder, Slots.Bootstrap.Instance.StartUp);
        }

    }
}
