/*
 * Builds relative request URIs for a family of REST endpoint groups and wraps each one in a
 * Transaction ready to run. Every controller is constructed with its own base path, and the shared
 * ApiController.GetPath appends segments to it. Each public method picks a verb through
 * RequestBuilder.Get, Post or Put, sometimes attaching a body or headers, and returns a
 * Transaction typed by the expected response model. Some calls also pass the StartUp member of the
 * INetworkManager singleton as a second constructor argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models;
namespace DorveRo.Network.Controllers
{
	#region ApiController base classes
	/// <summary>
	/// Base for all controllers: holds the path prefix and turns extra segments into a relative
	/// Uri, so subclasses never handle string joining themselves.
	/// </summary>
	public abstract class ApiController
	{
		/// <summary>
		/// Assigned once in the constructor and always emitted as the first segment of every Uri
		/// this controller produces.
		/// </summary>
		readonly string BasePath;
		protected ApiController(string basePath)
		{
			BasePath = basePath;
		}
		/// <summary>
		/// Joins the base path and every component with "/", calling ToString on each. For example,
		/// base "bonus" with "rating" gives "bonus/rating", and with no arguments the result is
		/// just the base path. A null component makes ToString throw NullReferenceException.
		/// </summary>
		protected Uri GetPath(params object[] pathComponents)
		{
			// Repeat with a count of 1 wraps BasePath as a one-item sequence, so Concat can place
			// it ahead of the components in a single Join.
			string path = string.Join("/", Enumerable.Repeat<object>(BasePath, 1)
				.Concat(pathComponents)
				.Select(obj => obj.ToString())
				.ToArray());
			// UriKind.Relative makes the Uri constructor throw if the joined string forms an
			// absolute URI, so base paths must not carry a scheme.
			return new Uri(path, UriKind.Relative);
		}
	}
	#endregion
	#region ApiController implementations
	public class BalancesController : ApiController
	{
		public BalancesController(string path) : base(path)
		{
		}
		/// <summary>
		/// Issues a GET on the bare base path. StartUp is passed as the second argument here, as on
		/// the coupon, gifting, daily claim, hourly collect, progressive, purchase and quest calls;
		/// the other calls omit it.
		/// </summary>
		public Transaction<Models.Balances> GetBalances()
		{
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath());
			return new Transaction<Models.Balances>(requestBuilder,
				Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
	}
	public class BonusController : ApiController
	{
		public BonusController(string path) : base(path)
		{
		}
		/// <summary>
		/// Posts with no body to "&lt;base&gt;/rating" and expects updated balances back.
		/// </summary>
		public Transaction<Models.Balances> PostRatingBonus()
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("rating"));
			return new Transaction<Models.Balances>(requestBuilder);
		}
		/// <summary>
		/// Same bodiless post as the rating bonus, but to "video", and deserialized into a
		/// recurring bonus result instead of balances.
		/// </summary>
		public Transaction<Models.RecurringBonusResult> PostVideoBonus()
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("video"));
			return new Transaction<Models.RecurringBonusResult>(requestBuilder);
		}
	}
	/// <summary>
	/// Carries only its base path and defines no request methods.
	/// </summary>
	public class CheatController : ApiController
	{
		public CheatController(string path) : base(path)
		{
		}
	}
	public class CouponController : ApiController
	{
		public CouponController(string path) : base(path)
		{
		}
		/// <summary>
		/// The coupon code becomes a path segment, so "ABC" posts to "&lt;base&gt;/ABC". A null
		/// code throws inside GetPath before any request is built.
		/// </summary>
		public Transaction<Models.Balances> PostCouponRedemption(string couponCode)
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath(couponCode));
			return new Transaction<Models.Balances>(requestBuilder,
				Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
	}
	public class CredentialsController : ApiController
	{
		public CredentialsController(string path) : base(path)
		{
		}
		/// <summary>
		/// Email login always sends MigrateNone, so no migration can be requested through this
		/// overload.
		/// </summary>
		public Transaction<Models.CredentialsResponse> PostCredentials(string emailAddress,
			string password)
		{
			var request = new Models.CredentialsRequest
			{
				EmailAddress = emailAddress,
				Password = password,
				MigrationStrategy = CredentialsRequest.MigrationStrategy_.MigrateNone
			};
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath(), request);
			return new Transaction<Models.CredentialsResponse>(requestBuilder);
		}
		/// <summary>
		/// Access-token login lets the caller choose the migration strategy and leaves the email
		/// and password fields unset on the request.
		/// </summary>
		public Transaction<Models.CredentialsResponse> PostCredentials(string facebookAccessToken,
			CredentialsRequest.MigrationStrategy_ migrationStrategy)
		{
			var request = new Models.CredentialsRequest
			{
				FacebookAccessToken = facebookAccessToken,
				MigrationStrategy = migrationStrategy
			};
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath(), request);
			return new Transaction<Models.CredentialsResponse>(requestBuilder);
		}
		public Transaction<Models.CredentialsPreview> GetCredentialsPreview(string facebookAccessToken)
		{
			// The query string rides inside a single path component, so GetPath yields
			// "<base>/preview?facebookAccessToken=<token>".
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath($"preview?facebookAccessToken={facebookAccessToken}"));
			return new Transaction<Models.CredentialsPreview>(requestBuilder);
		}
	}
	public class DailyBonusController : ApiController
	{
		public DailyBonusController(string path) : base(path)
		{
		}
		/// <summary>
		/// Posts to "claim"; the response is read as the Common model.
		/// </summary>
		public Transaction<Models.Common> ClaimResult()
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("claim"));
			return new Transaction<Models.Common>(requestBuilder,
				Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		/// <summary>
		/// Posts to "spin" without StartUp, unlike ClaimResult.
		/// </summary>
		public Transaction<Models.DailyBonusSpin> SpinWheel()
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("spin"));
			return new Transaction<Models.DailyBonusSpin>(requestBuilder);
		}
	}
	public class DeviceInfoController : ApiController
	{
		public DeviceInfoController(string path) : base(path)
		{
		}
		/// <summary>
		/// Sends every device field in one PUT body to the base path and returns the untyped
		/// Transaction, so callers receive no response model.
		/// </summary>
		public Transaction PutDeviceInfo(string deviceName, int memorySizeMegabytes,
			string modelName, string operatingSystemName, string processorName)
		{
			var deviceInfo = new Models.DeviceInfo
			{
				DeviceName = deviceName,
				MemorySizeMegabytes = memorySizeMegabytes,
				ModelName = modelName,
				OperatingSystemName = operatingSystemName,
				ProcessorName = processorName
			};
			RequestBuilder requestBuilder = RequestBuilder.Put(GetPath(), deviceInfo);
			return new Transaction(requestBuilder);
		}
	}
	public class FriendsNetworkController : ApiController
	{
		public FriendsNetworkController(string path) : base(path)
		{
		}
		public Transaction<List<StripFriend>> GetStripFriends()
		{
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath("strip"));
			return new Transaction<List<StripFriend>>(requestBuilder);
		}
		public Transaction<List<StripFriend>> GetStripFriendsByJourney(string journeyId)
		{
			// The journey id travels as a query parameter on the "StripByJourneyId" segment, with
			// the same result type as GetStripFriends.
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath($"StripByJourneyId?journeyId={journeyId}"));
			return new Transaction<List<StripFriend>>(requestBuilder);
		}
	}
	public class GiftingNetworkController : ApiController
	{
		public GiftingNetworkController(string path) : base(path)
		{
		}
		public Transaction<Models.Balances> PostTokenRedemption(Models.GiftingDataInfo tokenToRedeem)
		{
			// Unlike most posts here, this one carries a body: the gifting token object is sent to
			// "Redemption".
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("Redemption"), tokenToRedeem);
			return new Transaction<Models.Balances>(requestBuilder,
				Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
	}
	/// <summary>
	/// Also implements IHeartbeatController, so it can be used through that interface; the request
	/// is a bare GET on the base path.
	/// </summary>
	public class HeartbeatController : ApiController, IHeartbeatController
	{
		public HeartbeatController(string path) : base(path)
		{
		}
		public Transaction GetHeartbeat()
		{
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath());
			return new Transaction(requestBuilder);
		}
	}
	public class HourlyBonusController : ApiController
	{
		public HourlyBonusController(string path) : base(path)
		{
		}
		public Transaction<Models.Responses.HourlyBonusCollectResponse> Collect()
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("collect"));
			return new Transaction<Models.Responses.HourlyBonusCollectResponse>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		/// <summary>
		/// Posts to "CheatForceCollect" with no body and expects no typed response.
		/// </summary>
		public Transaction PostHourlyBonusCheat()
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("CheatForceCollect"));
			return new Transaction(requestBuilder);
		}
	}
	public class IndexController : ApiController
	{
		public IndexController(string path) : base(path)
		{
		}
		/// <summary>
		/// Unlike the other calls, this one adds per-request headers and sends no body.
		/// </summary>
		public Transaction<Models.Index> GetIndex(DeviceProfile deviceProfile)
		{
			var headers = new Dictionary<string, string>();
			// Fills the fresh dictionary with device-profile headers before it is handed to the
			// GET builder.
			AuthenticationUtils.AddDeviceProfileHeaders(deviceProfile, headers);
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath(), headers);
			return new Transaction<Models.Index>(requestBuilder);
		}
	}
	public class LogoutController : ApiController
	{
		public LogoutController(string path) : base(path)
		{
		}
		public Transaction Logout()
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath());
			return new Transaction(requestBuilder);
		}
	}
	public class ProgressiveController : ApiController
	{
		public ProgressiveController(string path) : base(path)
		{
		}
		public Transaction<Models.JackpotInfo> GetProgressiveState(string gameId)
		{
			// Null and empty ids are treated alike: both request "<base>/State" with no query. An
			// id such as "g1" requests "<base>/State?gameId=g1".
			if (gameId == null || gameId == string.Empty)
			{
				RequestBuilder requestBuilder = RequestBuilder.Get(GetPath("State"));
				return new Transaction<Models.JackpotInfo>(requestBuilder,
					Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
			}
			else
			{
				RequestBuilder requestBuilder = RequestBuilder.Get(GetPath($"State?gameId={gameId}"));
				return new Transaction<Models.JackpotInfo>(requestBuilder,
					Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
			}
		}
		public Transaction<Models.JackpotNumerics> GetJackpotNumericsAllGames()
		{
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath("JackpotNumericsAllGames"));
			return new Transaction<Models.JackpotNumerics>(requestBuilder,
				Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		public Transaction<Models.SpecificWinnersModel> GetWinnersSpecificGame(string gameId)
		{
			// This endpoint's query key is gameIDString rather than the gameId used by the state
			// call.
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath($"WinnersSpecificGame?gameIDString={gameId}"));
			return new Transaction<Models.SpecificWinnersModel>(requestBuilder,
				Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
	}

	public class PurchaseController : ApiController
	{
		public PurchaseController(string path) : base(path)
		{
		}
		public Transaction<List<Models.Purchases.PurchaseBundle>> GetBundles(
			PurchaseBundlesType bundlesType = PurchaseBundlesType.Regular)
		{
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath("bundles"));
			return new Transaction<List<Models.Purchases.PurchaseBundle>>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		/// <summary>
		/// The four PostPurchase overloads are chosen at compile time by the request's static type,
		/// and each posts to its own store segment: apple, google, amazon or facebook.
		/// </summary>
		public Transaction<Models.Purchases.PurchaseResponse> PostPurchase(
			Models.Purchases.PurchaseRequestApple purchaseRequest)
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("apple"), purchaseRequest);
			return new Transaction<Models.Purchases.PurchaseResponse>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		public Transaction<Models.Purchases.PurchaseResponse> PostPurchase(
			Models.Purchases.PurchaseRequestGoogle purchaseRequest)
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("google"), purchaseRequest);
			return new Transaction<Models.Purchases.PurchaseResponse>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		public Transaction<Models.Purchases.PurchaseResponse> PostPurchase(
			Models.Purchases.PurchaseRequestAmazon purchaseRequest)
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("amazon"), purchaseRequest);
			return new Transaction<Models.Purchases.PurchaseResponse>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		/// <summary>
		/// Takes an interface rather than a concrete model, so any implementation of
		/// IPurchaseRequestFacebook is posted to "facebook".
		/// </summary>
		public Transaction<Models.Purchases.PurchaseResponse> PostPurchase(
			IPurchaseRequestFacebook purchaseRequest)
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("facebook"), purchaseRequest);
			return new Transaction<Models.Purchases.PurchaseResponse>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		// Purchase Spin
		public Transaction<Models.Purchases.PurchasePackageSpin> PostSpinPurchase(
			Models.Purchases.PurchaseSpinRequestApple purchaseRequest)
		{
			// The spin-purchase overloads mirror PostPurchase but use "PurchaseSpin<Store>"
			// segments and return a spin package.
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("PurchaseSpinApple"), purchaseRequest);
			return new Transaction<Models.Purchases.PurchasePackageSpin>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		public Transaction<Models.Purchases.PurchasePackageSpin> PostSpinPurchase(
			Models.Purchases.PurchaseSpinRequestGoogle purchaseRequest)
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("PurchaseSpinGoogle"), purchaseRequest);
			return new Transaction<Models.Purchases.PurchasePackageSpin>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		public Transaction<Models.Purchases.PurchasePackageSpin> PostSpinPurchase(
			Models.Purchases.PurchaseSpinRequestAmazon purchaseRequest)
		{
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("PurchaseSpinAmazon"), purchaseRequest);
			return new Transaction<Models.Purchases.PurchasePackageSpin>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		public Transaction<Models.Purchases.PurchasePackageSpin> GetPendingPurchaseSpin()
		{
			// Posts with no body to "PendingPurchaseSpin".
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("PendingPurchaseSpin"));
			return new Transaction<Models.Purchases.PurchasePackageSpin>(
				requestBuilder, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
		public Transaction<Models.Common> ClaimPurchaseSpin() {
			// Claims the spin through this controller's base path, returning the Common model.
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("ClaimPurchaseSpin"));
			return new Transaction<Models.Common>(requestBuilder,
				Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
	}
	public class PurchaseSpinController : ApiController
	{
		public PurchaseSpinController(string path) : base(path)
		{
		}
		public Transaction<Models.Purchases.PurchasePackageSpin> ClaimResult()
		{
			// Uses the same "claim" segment as the daily bonus; only the base path given at
			// construction tells the two endpoints apart.
			RequestBuilder requestBuilder = RequestBuilder.Post(GetPath("claim"));
			return new Transaction<Models.Purchases.PurchasePackageSpin>(requestBuilder,
				Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
	}
	public class QuestsController : ApiController
	{
		public QuestsController(string path) : base(path)
		{
		}
		public Transaction<List<Models.PlayerQuestState>> GetQuestEventStates()
		{
			// GETs "QuestStates" and expects a JSON list of quest states.
			RequestBuilder requestBuilder = RequestBuilder.Get(GetPath("QuestStates"));
			return new Transaction<List<Models.PlayerQuestState>>(requestBuilder,
				Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
		}
	}
	/// <summary>
	/// Like CheatController, it holds only a base path.
	/// </summary>
	public class ResetController : ApiController
	{
		public ResetController(string path) : base(path)
		{
		}
	}
	#endregion
}
