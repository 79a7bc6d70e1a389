/*
 * Builds two POST transactions: "rating" returns updated Balances and "video" returns a
 * RecurringBonusResult. Neither passes the extra Transaction arguments that other controllers use.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Controllers
{

    public class VideoBonusController : ApiController
    {

        public VideoBonusController(string path) : base(path) { }

        public Transaction<Balances> PostRatingBonus()
        {
            var builder = RequestBuilder.Post(GetPath("rating"));
            return new Transaction<Balances>(builder);
        }

        public Transaction<RecurringBonusResult> PostVideoBonus()
        {
            var builder = RequestBuilder.Post(GetPath("video"));
            return new Transaction<RecurringBonusResult>(builder);
        }
    }
}
