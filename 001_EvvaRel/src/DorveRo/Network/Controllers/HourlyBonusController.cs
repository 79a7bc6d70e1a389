/*
 * Builds the hourly bonus POST transactions. Collect returns a typed HourlyBonusCollectResponse.
 * PostHourlyBonusCheat posts to "CheatForceCollect" and returns an untyped Transaction built from
 * the request alone.
 */
using DorveRo.Network.Models.Responses;
namespace DorveRo.Network.Controllers
{
    public class HourlyBonusController : ApiController
    {
        public HourlyBonusController(string path) : base(path) { }

        public Transaction<HourlyBonusCollectResponse> Collect()
        {
            var builder = RequestBuilder.Post(GetPath("collect"));
            return new Transaction<HourlyBonusCollectResponse>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction PostHourlyBonusCheat()
        {
            var builder = RequestBuilder.Post(GetPath("CheatForceCollect"));

            return new Transaction(builder);
        }
    }
}
