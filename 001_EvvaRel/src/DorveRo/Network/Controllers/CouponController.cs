/*
 * Wraps coupon redemption. PostCouponRedemption sends a POST to a path built from the coupon code
 * followed by an "analytics" segment.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Controllers
{
    public class CouponController : ApiController
    {
        public CouponController(string path) : base(path) { }

        public Transaction<CouponRedemption> PostCouponRedemption(string couponCode)
        {
            var builder = RequestBuilder.Post(GetPath(couponCode, "analytics"));
            return new Transaction<CouponRedemption>(builder, Slots.Bootstrap.Instance.StartUp);
        }
    }
}
