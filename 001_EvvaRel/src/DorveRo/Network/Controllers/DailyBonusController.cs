/*
 * Builds the daily bonus POST transactions. "claim" returns a Common result and passes StartUp;
 * "spin" returns a DailyBonusSpin and passes null and true instead.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Controllers
{
    public class DailyBonusController : ApiController
    {

        public DailyBonusController(string path) : base(path) { }

        public Transaction<Common> ClaimResult()
        {
            var builder = RequestBuilder.Post(GetPath("claim"));
            return new Transaction<Common>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction<DailyBonusSpin> SpinWheel()
        {
            var builder = RequestBuilder.Post(GetPath("spin"));
            return new Transaction<DailyBonusSpin>(builder, null, true);
        }
    }
}
