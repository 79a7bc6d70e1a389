/*
 * Builds the store transactions: bundle lists, platform purchases, purchase spins and the spin
 * claim. The request's type picks the PostPurchase or PostSpinPurchase overload at compile time,
 * and that overload fixes the path, so an Apple request always goes to "apple" or
 * "PurchaseSpinApple". Every method passes Slots.Bootstrap.Instance.StartUp as the second
 * Transaction argument. When there is a request object, it is handed to RequestBuilder.Post as the
 * body.
 */
using System.Collections.Generic;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Purchases;

namespace DorveRo.Network.Controllers
{
    public class PurchaseController : ApiController
    {

        public PurchaseController(string path) : base(path) { }

        public Transaction<List<PurchaseBundle>> GetBundles(PurchaseBundlesType bundlesType = PurchaseBundlesType.All)
        {

            var builder = RequestBuilder.Get(GetPath("bundles"));
            return new Transaction<List<PurchaseBundle>>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        /// <summary>
        /// Requests "bundles/plus", whose response is a single PurchaseBundlesPlus object, unlike
        /// the list from GetBundles.
        /// </summary>
        public Transaction<PurchaseBundlesPlus> GetBundlesPlus(PurchaseBundlesType bundlesType = PurchaseBundlesType.All)
        {

            var builder = RequestBuilder.Get(GetPath("bundles/plus"));

            return new Transaction<PurchaseBundlesPlus>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction<PurchaseResponse> PostPurchase(PurchaseRequestApple purchaseRequest)
        {
            var builder = RequestBuilder.Post(GetPath("apple"), purchaseRequest);
            return new Transaction<PurchaseResponse>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction<PurchaseResponse> PostPurchase(PurchaseRequestGoogle purchaseRequest)
        {
            var builder = RequestBuilder.Post(GetPath("google"), purchaseRequest);
            return new Transaction<PurchaseResponse>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction<PurchaseResponse> PostPurchase(PurchaseRequestAmazon purchaseRequest)
        {
            var builder = RequestBuilder.Post(GetPath("amazon"), purchaseRequest);
            return new Transaction<PurchaseResponse>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        /// <summary>
        /// Takes the interface IPurchaseRequestFacebook, so any request implementing it selects
        /// this overload and the "facebook" path.
        /// </summary>
        public Transaction<PurchaseResponse> PostPurchase(IPurchaseRequestFacebook purchaseRequest)
        {
            var builder = RequestBuilder.Post(GetPath("facebook"), purchaseRequest);
            return new Transaction<PurchaseResponse>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        /// <summary>
        /// The spin overloads follow the platform pattern of PostPurchase but return a
        /// PurchasePackageSpin instead of a PurchaseResponse.
        /// </summary>
        public Transaction<PurchasePackageSpin> PostSpinPurchase(PurchaseSpinRequestApple purchaseRequest)
        {
            var builder = RequestBuilder.Post(GetPath("PurchaseSpinApple"), purchaseRequest);
            return new Transaction<PurchasePackageSpin>(builder, Slots.Bootstrap.Instance.StartUp);
        }
        public Transaction<PurchasePackageSpin> PostSpinPurchase(PurchaseSpinRequestGoogle purchaseRequest)
        {
            var builder = RequestBuilder.Post(GetPath("PurchaseSpinGoogle"), purchaseRequest);
            return new Transaction<PurchasePackageSpin>(builder, Slots.Bootstrap.Instance.StartUp);
        }
        public Transaction<PurchasePackageSpin> PostSpinPurchase(PurchaseSpinRequestAmazon purchaseRequest)
        {
            var builder = RequestBuilder.Post(GetPath("PurchaseSpinAmazon"), purchaseRequest);
            return new Transaction<PurchasePackageSpin>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        /// <summary>
        /// Sends a POST with no body to "PendingPurchaseSpin". ClaimPurchaseSpin follows the same
        /// pattern on "ClaimPurchaseSpin" but returns only a Common result.
        /// </summary>
        public Transaction<PurchasePackageSpin> GetPendingPurchaseSpin()
        {
            var builder = RequestBuilder.Post(GetPath("PendingPurchaseSpin"));
            return new Transaction<PurchasePackageSpin>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction<Common> ClaimPurchaseSpin()
        {
            var builder = RequestBuilder.Post(GetPath("ClaimPurchaseSpin"));
            return new Transaction<Common>(builder, Slots.Bootstrap.Instance.StartUp);
        }
    }
}
