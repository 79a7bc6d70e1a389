/*
 * Tests of the store's purchases and prices, the promotions and the loyalty rewards, in three
 * styles that share the process's singletons. Billing tests make a Buyer the consumer of the
 * billing singleton and hand it back to the game's store afterwards. Whole-program tests start
 * from the home screen through Program.FromHome and reach the game's types by name, with dynamic
 * and reflection. Promo tests build a PromosConfig FlatBuffer and resolve the promo models from a
 * kernel wired for a chosen player. Rewards tests point the RewardsManager singleton at a
 * RewardsServer whose answers arrive before each call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveRo.DI.Utils;
using DorveRo.DI.Utils.Modules;
using DorveRo.LiteConfig;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.Promo.Controllers;
using DorveRo.Promo.DI;
using DorveRo.Promo.Factories;
using DorveRo.Promo.Utils;
using DorveRo.Promo.ViewModels;
using DorveRo.Purchasing;
using DorveRo.Rewards;
using FlatBuffers;
using Game.Tests.Views;
using Ninject;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.DorveRo
{
	using BottomBannerGroup = global::DorveRo.LiteConfig.BottomBannerGroup;
	using Program = global::Game.Tests.Views.TimedBonusJobTests.Program;
	using TimedPromotion = global::DorveRo.LiteConfig.TimedPromotion;

	/// <summary>
	/// The store's purchases (the game's billing manager against the billing stand-in, which declines
	/// unless a test approves) and prices, the promotions (LiteConfig's
	/// PromosConfig and the player's startup promos, through the promo module's wiring) and the loyalty
	/// rewards catalogue (RewardsManager against a rewards server).
	/// </summary>
	[Collection("EngineLoop")]
	public class StorePromosRewardsTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this runs before every test. It sets
		/// PLAYERPREFS_PATH to a temp file named with a fresh GUID, so no two tests are given the
		/// same path.
		/// </summary>
		public StorePromosRewardsTests()
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "dorvero-store-" + Guid.NewGuid() + ".txt"));
			// The game's configuration (its default products among it), as the scene's SlotsConfigManager gives it.
			ConfigManager.Get<SlotsConfig>();
		}

		/// <summary>
		/// Purchases are declined by default, so the first buy is only heard as a failure. After
		/// approval, the Buyer confirms inside its callback, and the receipt is gone by the time
		/// BuyProduct returns.
		/// </summary>
		[Fact]
		public void A_purchase_goes_to_billing_which_declines_it_unless_a_test_approves_it()
		{
			var buyer = new Buyer();
			IUnityIAP billing = Billing(buyer);
			try
			{
				billing.BuyProduct("com.dorvero.myvegas.credit.2");
				Assert.Equal(new[] { "failed com.dorvero.myvegas.credit.2 PaymentDeclined" }, buyer.Heard);

				// ApprovePurchases is static and outlives the test, so the finally block sets it
				// back to false.
				StandInBilling.ApprovePurchases = true;
				billing.BuyProduct("com.dorvero.myvegas.credit.4");

				Assert.Equal("bought com.dorvero.myvegas.credit.4", buyer.Heard.Last());
				// Confirmed inside the callback: the store consumes the purchase at once.
				Assert.False(buyer.Products.WithID("com.dorvero.myvegas.credit.4").hasReceipt);
			}
			finally
			{
				StandInBilling.ApprovePurchases = false;
				// Billing(buyer) made the test's Buyer the consumer of the shared billing
				// singleton. This gives the consumer role back to the game's store, so later tests
				// and screens hear purchases as usual.
				billing.Initialize(UniversalIAPManager.GetInstance(), null);
			}
		}

		/// <summary>
		/// With ConfirmLater, the Buyer keeps the consumption callback instead of calling it. The
		/// receipt stays until Confirm runs that callback.
		/// </summary>
		[Fact]
		public void A_purchase_confirmed_after_its_callback_stays_pending_until_then()
		{
			var buyer = new Buyer { ConfirmLater = true };
			IUnityIAP billing = Billing(buyer);
			try
			{
				StandInBilling.ApprovePurchases = true;
				billing.BuyProduct("com.dorvero.myvegas.credit.1");
				Product bought = buyer.Products.WithID("com.dorvero.myvegas.credit.1");
				Assert.True(bought.hasReceipt);

				buyer.Confirm();

				Assert.False(bought.hasReceipt);
			}
			finally
			{
				StandInBilling.ApprovePurchases = false;
				billing.Initialize(UniversalIAPManager.GetInstance(), null);
			}
		}

		/// <summary>
		/// The prices are read before billing reports its products, keyed by product id as
		/// "FormattedPrice Price". Each product afterwards must give the same string. A product id
		/// that was not there before would throw KeyNotFoundException from the dictionary lookup.
		/// </summary>
		[Fact]
		public void Products_the_store_gives_no_price_keep_the_price_the_game_set()
		{
			UniversalIAPManager store = UniversalIAPManager.GetInstance();
			var prices = store.GetStorePurchasableProducts().ToDictionary(p => p.ProductId, p => p.FormattedPrice + " " + p.Price);
			var buyer = new Buyer();
			IUnityIAP billing = Billing(buyer, prices.Keys);
			// Billing is set up with the Buyer first, so buyer.Products holds the collection
			// billing reported. The store then becomes the consumer, with no finally block,
			// because that is the state the other tests restore.
			billing.Initialize(store, null);

			// The store is handed the products billing reported, as if the products had just
			// arrived from billing.
			store.OnReceiveProducts(buyer.Products);

			Assert.All(store.GetStorePurchasableProducts(), p => Assert.Equal(prices[p.ProductId], p.FormattedPrice + " " + p.Price));
		}

		/// <summary>
		/// Drives the running program. The controller's products are sorted dearest first, and the
		/// three wedges must carry them in that order, both as each Buy button's Tag and as its
		/// price text. Each Buy that is tapped must end in the failure alert, with the credit
		/// balance unchanged, because purchases are not approved here.
		/// </summary>
		[Fact]
		public void A_VIP_players_store_shows_the_dearest_bundles_in_its_wedges_and_each_Buy_ends_in_the_declined_alert()
		{
			Program.FromHome(program =>
			{
				dynamic store = OpenStore(program);
				dynamic controller = program.Instance("PromoManager").PromoStoreController;
				List<dynamic> products = ((IEnumerable<dynamic>)controller.Products).OrderByDescending(p => (decimal)p.Price).ToList();
				var wedges = ((System.Collections.IEnumerable)Program.Get(Program.Get(store, "StoreObjects"), "storeItems")).Cast<dynamic>().ToList();
				Assert.Equal(3, wedges.Count);
				dynamic progress = program.Instance("PlayerProgressManager");
				decimal credits = progress.creditsBalance;

				for (int i = 0; i < wedges.Count; i++)
				{
					dynamic buy = wedges[i].transform.Find("BuyButton").GetComponent(program.T("ScalingButton"));
					Assert.Same(products[i], buy.Tag);
					Assert.Equal((string)products[i].FormattedPrice, (string)buy.transform.Find("PRICE_TXT").GetComponent(program.T("TMPro.TMP_Text")).text);
					Assert.NotEmpty((string)products[i].FormattedPrice);
					// The first wedge is only checked for its tag and price; only the second and
					// third wedges are tapped.
					if (i == 0) continue;

					Program.Tap(buy);
					dynamic alert = null;
					// The waiting alert does not count. The loop waits for some other Alert that
					// has finished animating, giving up after 1800.
					Assert.True(program.Until(() => (alert = Shown(program, "Alert").FirstOrDefault(a => !program.Is(a, "WaitingAlert"))) != null && !alert.isAnimating, 1800), "no alert after Buy");
					Assert.Equal("ALERT_IAP_TITLE_FAILURE", (string)alert.titleText.GetComponent(program.T("tk2dTextMesh")).text);
					alert.OnOk();
					// The result of this wait is not asserted. It only gives the alert time to
					// close before the balance is read.
					program.Until(() => !Shown(program, "Alert").Any(), 300);
					Assert.Equal(credits, progress.creditsBalance);
				}
				// The sale the player is in: the store loaded its bundle's group.
				Assert.Equal("sale1", (string)controller.StoreGroup.id);
			});
		}

		/// <summary>
		/// The dialog version is set to "Original" before the store opens, so OpenStore gets the
		/// plain store dialog. The enum is parsed through program.T, because its type belongs to
		/// the program under test.
		/// </summary>
		[Fact]
		public void Outside_the_VIP_layout_the_store_lists_every_chip_bundle_under_the_sales_subtitle()
		{
			Program.FromHome(program =>
			{
				dynamic controller = program.Instance("PromoManager").PromoStoreController;
				controller.SetDialogVersion((dynamic)Enum.Parse(program.T("DorveRo.Promo.Controllers.PromoStoreDialogVersionEnum"), "Original"), true);

				dynamic store = OpenStore(program);

				Assert.True(program.Is(store, "DorveRo.Promo.Components.PromoStoreDialog"));
				var texts = ((System.Collections.IEnumerable)store.GetComponentsInChildren(program.T("tk2dTextMesh"), true)).Cast<dynamic>().ToList();
				Assert.Equal("WEEKEND SALE", (string)texts.Single(t => t.name == "SaleText").text);
				var rows = ((System.Collections.IEnumerable)store.GetComponentsInChildren(program.T("ScalingButton"), true)).Cast<dynamic>().Where(b => b.name == "BuyButton").ToList();
				// One row per chip bundle, in the order credit.1 to credit.6, each identified by
				// the product id on its Buy button's Tag.
				Assert.Equal(Enumerable.Range(1, 6).Select(i => "com.dorvero.myvegas.credit." + i), rows.Select(b => (string)b.Tag.ProductId));
			});
		}

		[Fact]
		public void A_new_players_bottom_banner_shows_the_starter_pack_view_alone_until_the_offer_ends()
		{
			Program.FromHome(program =>
			{
				dynamic banner = null;
				// The banner counts only once it is found and reports IsOnScreen; the wait uses
				// Until's default limit.
				Assert.True(program.Until(() => (banner = program.Find("DorveRo.Promo.Components.PromoBanner")) != null && banner.IsOnScreen), "no banner");
				Assert.True(program.Instance("PromoManager").StarterPackController.IsActive());

				Assert.Equal("STARTERPACK", Program.Get(banner, "_bannerType").ToString());
				Assert.True(banner.gameObject.activeInHierarchy);
				// Each of the four view containers must be an object of its own, not the banner's
				// own object. Otherwise the activeSelf checks below would be reading the banner
				// itself.
				var views = new[] { "_starterPackViewContainer", "_storeView", "_promoView", "_facebookView" }.Select(v => Program.Get(banner, v)).ToList();
				Assert.All(views, v => Assert.NotSame(banner.gameObject, v.gameObject));
				Assert.Equal(new[] { true, false, false, false }, views.Select(v => (bool)v.gameObject.activeSelf));

				// The offer runs out (its timer brought to its end): the banner turns to the Facebook connect.
				dynamic timer = Program.Get(program.Instance("PromoManager").StarterPackController, "timer");
				timer.SetTimer(TimeSpan.Zero);
				timer.StartTimer();
				// The banner type is read through reflection, as a string, until it becomes
				// FACEBOOK or 300 has passed.
				Assert.True(program.Until(() => Program.Get(banner, "_bannerType").ToString() == "FACEBOOK", 300), "the banner kept the ended starter pack");
				Assert.Equal(new[] { false, false, false, true }, views.Select(v => (bool)v.gameObject.activeSelf));
			});
		}

		/// <summary>
		/// A Leanplum banner whose bundle fails to download: the banner is released (its screen left), which retries the
		/// download; the retry's image stays for the banner it adds.
		/// </summary>
		[Fact]
		public void After_a_failed_banner_download_the_retry_as_the_banner_is_released_keeps_its_image()
		{
			byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 4, 0, 0, 0, 2 };
			// The model is a Leanplum-style banner whose image comes in WWWImageLinkOrData as
			// base64 text of these bytes. The test checks only that BannerImage is set after the
			// release.
			var model = new PromoBannerViewModel { PromoID = "SaleBanner", BundleID = "_promos/_banner/sale", IsLeanplum = true, WWWImageLinkOrData = Convert.ToBase64String(png) };
			// Property getters reach the proxy as methods named get_Main and get_Social, which is
			// why the answer matches on call.Name. Every other call on either interface answers
			// null.
			var controller = new PromoBannerController(Stand<IPromoModelFactory>(call => model), Stand<IViewUtilityFacade>(call =>
				call.Name == "get_Main" ? Stand<IMainView>(c => null) : call.Name == "get_Social" ? (object)Stand<ISocialManager>(c => null) : null));
			controller.InitializeView();
			// The download's failure, as the asset bundle manager reports it.
			EventManager.OnAssetBundleError(model.BundleID, "promobanner", "Attempt to load asset prior to bundle being loaded");
			Assert.True((bool)Program.Get(controller, "_failedToDownload"));

			// Releasing the view is what starts the retry; BannerImage is then expected to still
			// hold an image.
			controller.ReleaseView();

			Assert.NotNull(controller.BannerImage);
		}

		/// <summary>A stand-in for an interface the test needs: each call answered by answer.</summary>
		static T Stand<T>(Func<System.Reflection.MethodInfo, object> answer)
		{
			// DispatchProxy.Create builds, at run time, an object that implements interface T and
			// sends each of its calls to Answering.Invoke. The cast goes through object because T
			// has no constraint that links it to Answering.
			T stand = System.Reflection.DispatchProxy.Create<T, Answering>();
			((Answering)(object)stand).Answer = answer;
			return stand;
		}

		public class Answering : System.Reflection.DispatchProxy
		{
			public Func<System.Reflection.MethodInfo, object> Answer;

			protected override object Invoke(System.Reflection.MethodInfo method, object[] args)
			{
				// The arguments are ignored; the answer is chosen from the method alone.
				return Answer(method);
			}
		}

		/// <summary>
		/// Signs in, then lets 240 steps pass with a condition that is never true, so the sign-in's
		/// dialogs can appear before they are closed. The first reward costs 400 loyalty. The
		/// second reward, chosen from the main menu, must bring up the insufficient loyalty dialog
		/// and leave the balance as it was after the first purchase.
		/// </summary>
		[Fact]
		public void Signed_in_a_player_buys_the_reward_its_loyalty_covers_into_the_wallet_and_is_refused_a_dearer_one()
		{
			Program.FromHome(program =>
			{
				CloseDialogs(program);
				dynamic facebook = Singleton(program, "DorveRo.Social.FacebookManager");
				facebook.Login();
				Assert.True(program.Until(() => facebook.IsLoggedIn, 600), "not signed in");
				program.Until(() => false, 240);
				CloseDialogs(program);
				dynamic progress = program.Instance("PlayerProgressManager");
				decimal loyalty = progress.loyaltyBalance;

				dynamic shell = ChooseReward(program, () => program.Find("HomeView").ShowRewardsView(null), "Buffet for two");
				Program.Tap(Program.Get(shell, "m_nextButton"));
				Assert.True(program.Until(() => !shell.isAnimating && Program.Get(shell, "m_dialogState").ToString() == "UserDataEntry", 120), "no data entry");
				// A pause of 60 steps, again with a condition that is never true, before the entry
				// fields are filled in.
				program.Until(() => false, 60);
				dynamic entry = Program.Get(shell, "m_dataEntryContent");
				Program.Get(entry, "m_firstNameInputText").Text = "Pat";
				Program.Get(entry, "m_lastNameInputText").Text = "Player";
				Program.Get(entry, "m_emailInputText").Text = "pat@example.com";
				Program.Tap(Program.Get(shell, "m_purchaseButton"));
				// If the purchase is not confirmed, the failure message includes the dialog state
				// and the purchase button's state, to show where the flow stopped.
				Assert.True(program.Until(() => Program.Get(shell, "m_dialogState").ToString() == "PurchaseConfirmed", 1800), "not bought: " + Program.Get(shell, "m_dialogState") + " " + Program.Get(shell, "m_purchaseButton").CurrentState);
				Assert.Equal(loyalty - 400m, progress.loyaltyBalance);
				Program.Tap(Program.Get(shell, "m_gotoWalletButton"));
				Assert.True(program.Until(() => program.Instance("ViewManager").GetTopViewName() == "RewardsWallet", 900), "no wallet");
				dynamic rewards = Singleton(program, "DorveRo.Rewards.RewardsManager");
				Assert.True(program.Until(() => rewards.Wallet != null, 900), "no wallet data");
				var pending = ((System.Collections.IEnumerable)rewards.Wallet.getSectionByName("REWARDS_WALLET_PENDING").rewards).Cast<dynamic>();
				Assert.Equal(new[] { "Buffet for two" }, pending.Select(r => (string)r.Name));

				Assert.True(program.Until(() => program.Find("MainMenu") != null, 600), "no menu");
				shell = ChooseReward(program, () => program.Find("MainMenu").OnViewRewards(null), "Show tickets");
				Program.Tap(Program.Get(shell, "m_nextButton"));
				Assert.True(program.Until(() => program.Is(program.Dialog, "InsufficientLoyaltyDialog"), 600), "no insufficient loyalty dialog");
				Assert.Equal(loyalty - 400m, progress.loyaltyBalance);
			});
		}

		[Fact]
		public void The_promotions_the_player_is_in_pick_the_store_and_banner_models_and_the_low_funds_bundles()
		{
			PromosConfig config = Promos();
			// The player is placed in the sale's group "sale1" and the banner's group "sale_a",
			// the group ids that Promos() writes into the config.
			IPromoModelFactory models = PromoKernel(new Promo { Id = "SalePricing", Group = "sale1" }, new Promo { Id = "SaleBanner", Group = "sale_a" }).Get<IPromoModelFactory>();
			models.Init(config);
			LowFundBundleController lowFunds = LowFundBundleController.Create();
			lowFunds.Init(config);
			var build = lowFunds.Build();
			// Runs the build enumerator to its end on this thread, with no engine frames. Each
			// MoveNext runs it up to its next yield.
			while (build.MoveNext()) { }

			var store = (PromoStoreViewModel)models.GetActiveModel((int)PromoType.STORE);
			Assert.Equal("SalePricing", store.PromoID);
			Assert.Equal("sale1", store.GroupID);
			// The subtitle is the third string given to CreatePromotionGroup in Promos().
			Assert.Equal("WEEKEND SALE", store.SubtitleText);
			Assert.Equal("SaleBanner", models.GetActiveModel((int)PromoType.BANNER).PromoID);
			LowFundBundleModel bundle = lowFunds.LowFundBundleModels.Single();
			Assert.Equal("LowFundsPricingTest1", bundle.PromoId);
			// Group "b" with bundle indexes 2 and 3, as CreateLowFundsBundleGroup was given them.
			Assert.Equal(new[] { "b:2,3" }, bundle.Groups.Select(g => g.GroupId + ":" + g.FirstBundleIndex + "," + g.SecondBundleIndex));
		}

		[Fact]
		public void A_promotion_the_player_is_not_in_is_not_picked()
		{
			// The player is in the banner's group only. The sale exists in the config but is not
			// picked, while the banner still is.
			IPromoModelFactory models = PromoKernel(new Promo { Id = "SaleBanner", Group = "sale_a" }).Get<IPromoModelFactory>();
			models.Init(Promos());

			Assert.Null(models.GetActiveModel((int)PromoType.STORE));
			Assert.Equal("SaleBanner", models.GetActiveModel((int)PromoType.BANNER).PromoID);
		}

		[Fact]
		public void A_sale_and_a_banner_not_yet_given_a_group_leave_the_others_picked()
		{
			// withUngrouped adds SpringPricing and SpringBanner with empty group vectors. The
			// player's promos name neither of them, and the grouped sale and banner must still be
			// picked.
			IPromoModelFactory models = PromoKernel(new Promo { Id = "SalePricing", Group = "sale1" }, new Promo { Id = "SaleBanner", Group = "sale_a" }).Get<IPromoModelFactory>();
			models.Init(Promos(withUngrouped: true));

			Assert.Equal("SalePricing", models.GetActiveModel((int)PromoType.STORE).PromoID);
			Assert.Equal("SaleBanner", models.GetActiveModel((int)PromoType.BANNER).PromoID);
		}

		[Fact]
		public void The_starter_pack_is_built_again_from_the_promos_and_products_each_time_the_products_arrive()
		{
			PlayerProgressManager player = PlayerProgressManager.GetInstance();
			PromoManager promos = PromoManager.GetInstance();
			promos.Init();
			List<IapProduct> products = UniversalIAPManager.GetInstance().GetStorePurchasableProducts();
			var on = new Promo { Id = "StarterPackOnOff", Group = "on" };

			// The player is in StarterPackOnOff's "on" group and StarterPackBanner's "static"
			// group. Each product arrival after an Init rebuilds the starter pack, so the second
			// Init, without the banner promo, gives DYNAMIC.
			player.Init("s", "1", "S1", new List<Promo> { on, new Promo { Id = "StarterPackBanner", Group = "static" } }, false, false);
			EventManager.OnIapProductsRecieved(products);
			Assert.Equal(StarterPackController.BannerTypes.STATIC, promos.StarterPackController.BannerType);
			Assert.Equal(IapProductProductTypes.STARTER_PACK, promos.StarterPackController.IAPProduct.ProductType);

			player.Init("s", "1", "S1", new List<Promo> { on }, false, false);
			EventManager.OnIapProductsRecieved(products);
			Assert.Equal(StarterPackController.BannerTypes.DYNAMIC, promos.StarterPackController.BannerType);
		}

		[Fact]
		public void The_rewards_catalogue_lists_the_rewards_once_partners_and_rewards_are_in()
		{
			var server = new RewardsServer();
			RewardsManager rewards = Fetch(server, false, out Func<int> ready);

			// The server answers before each call returns, so the ready count is final when Fetch
			// returns. Its rewards arrive dearest first, so the Buffet, Tickets, Stay order comes
			// from the sort by price (400, 900, 2500).
			Assert.Equal(1, ready());
			Assert.Equal(new[] { "Buffet", "Tickets", "Stay" }, rewards.GetRewardsListSortedByPrice().Select(r => r.Name));
			Assert.Equal(new[] { 1, 2 }, rewards.GetPropertyList().Select(p => p.Id));
			// Buffet and Tickets are the rewards with PropertyId 1; Stay belongs to property 2.
			Assert.Equal(new[] { "Buffet", "Tickets" }, rewards.GetRewardsForProperty(1).Select(r => r.Name));
		}

		[Fact]
		public void A_partner_without_image_links_is_left_out_and_with_none_left_the_catalogue_is_never_ready()
		{
			var server = new RewardsServer();
			// A blank logo link leaves partner 2 out of GetPropertyList(false), while the
			// catalogue is still ready.
			server.Properties[1].LogoImageUrl = "";
			RewardsManager rewards = Fetch(server, false, out Func<int> ready);
			Assert.Equal(1, ready());
			Assert.Equal(new[] { 1 }, rewards.GetPropertyList(false).Select(p => p.Id));

			// With partner 1's property image also gone, no partner is left. A second Fetch then
			// counts no ready event, and ready reads this new fetch's counter.
			server.Properties[0].PropertyImageUrl = null;
			Fetch(server, false, out ready);
			Assert.Equal(0, ready());
		}

		[Fact]
		public void Signed_in_to_Facebook_the_catalogue_waits_for_the_partner_restrictions()
		{
			// HoldRestrictions keeps the restrictions' callback until SendRestrictions. With
			// Facebook signed in, readiness waits for it.
			var server = new RewardsServer { HoldRestrictions = true };
			RewardsManager rewards = Fetch(server, true, out Func<int> ready);
			Assert.Equal(0, ready());

			server.SendRestrictions();

			Assert.Equal(1, ready());
			Assert.Equal(3, ((RewardRestriction)rewards.GetPurchaseRestrictionsForPartner("Partner A")).SlotTotalCount);
			// Only Partners A and B have restrictions, so Partner C gets null.
			Assert.Null(rewards.GetPurchaseRestrictionsForPartner("Partner C"));
		}

		/// <summary>The dialogs up (the home's opening ones, the sign-in's) closed as their close buttons do.</summary>
		static void CloseDialogs(Program program)
		{
			// Closes at most five dialogs. Each pass waits up to 120 for a dialog that is not
			// animating, and the loop ends at the first wait that finds none.
			for (int i = 0; i < 5 && program.Until(() => program.Dialog != null && !program.Dialog.isAnimating, 120); i++)
				program.Dialog.OnClose();
		}

		/// <summary>
		/// The rewards view opened (by open), the first partner's card tapped, then the named reward's Buy, which brings up
		/// the purchase dialog: its terms accepted as a tap on the checkbox does.
		/// </summary>
		static dynamic ChooseReward(Program program, Action open, string reward)
		{
			open();
			dynamic view = null;
			Assert.True(program.Until(() => (view = program.Find("RewardsView")) != null && Program.Get(view, "rewardsViewDataReady")
				&& Shown(program, "RewardPropertyCard").Any(c => c.prepared), 1800), "no rewards catalogue");
			// First throws InvalidOperationException if no shown card's button is tagged with
			// partner id 1.
			dynamic card = Shown(program, "RewardPropertyCard").Select(c => c.GetComponent(program.T("BaseButton"))).First(b => b.Tag.Id == 1);
			Assert.True(program.Until(() => card.IsAcceptingInput, 600), "the partner's card takes no taps");
			Program.Tap(card);
			dynamic buy = null;
			// Looks through the shown preview cards for the purchase button whose Tag names the
			// reward, skipping buttons with no Tag yet.
			Assert.True(program.Until(() => (buy = Shown(program, "RewardPreviewCard").Select(c => Program.Get(c, "purchaseButton"))
				.FirstOrDefault(b => b != null && b.Tag != null && b.Tag.Name == reward)) != null, 600), "no " + reward);
			Program.Tap(buy);
			dynamic shell = null;
			Assert.True(program.Until(() => (shell = Shown(program, "RewardPurchaseDialogShell").FirstOrDefault()) != null && !shell.isAnimating, 600), "no purchase dialog");
			dynamic terms = Program.Get(shell, "m_acceptTermsCheckbox");
			// ToggleCheckbox is non-public, so it is looked up on CheckboxBase and invoked on the
			// checkbox, as a tap on it would run it.
			program.T("CheckboxBase").GetMethod("ToggleCheckbox", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(terms, null);
			return shell;
		}

		/// <summary>The home's opening dialogs closed, then the store opened from the home's store card, its wedges or rows filled.</summary>
		static dynamic OpenStore(Program program)
		{
			CloseDialogs(program);
			program.Find("HomeView").DisplayStore(null);
			dynamic store = null;
			// The store counts as open once it has stopped animating and at least one BuyButton
			// carries a Tag, which means its rows or wedges are filled.
			Assert.True(program.Until(() => (store = program.Find("DorveRo.Promo.Components.APromoStoreDialog")) != null && !store.isAnimating
				&& ((System.Collections.IEnumerable)store.GetComponentsInChildren(program.T("ScalingButton"), true)).Cast<dynamic>().Any(b => b.name == "BuyButton" && b.Tag != null), 1800), "no store");
			return store;
		}

		/// <summary>The program's instance of a Singleton class.</summary>
		static dynamic Singleton(Program program, string type)
		{
			// FlattenHierarchy lets reflection find a public static Instance declared on a base
			// class of the type. GetValue(null) reads it because it is static.
			return program.T(type).GetProperty("Instance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy).GetValue(null);
		}

		/// <summary>The program's active objects of a type.</summary>
		static IEnumerable<dynamic> Shown(Program program, string type)
		{
			// Object.FindObjectsOfType(Type) is called through reflection on the program's own
			// Object type. The result is then narrowed to objects active in the hierarchy.
			var all = (Array)program.T("Object").GetMethod("FindObjectsOfType", new[] { typeof(Type) }).Invoke(null, new object[] { program.T(type) });
			return all.Cast<dynamic>().Where(o => o.gameObject.activeInHierarchy);
		}

		/// <summary>
		/// The promo module and the utilities module as Bootstrap wires them (no views: the promo models use none),
		/// for a player in these promotions.
		/// </summary>
		static IKernel PromoKernel(params Promo[] playerPromos)
		{
			PlayerProgressManager player = PlayerProgressManager.GetInstance();
			// The player's promotions are set before the kernel is built, so the promo models read
			// this player's groups.
			player.Init("s", "1", "S1", playerPromos.ToList(), false, false);
			// The first three UtilityModule arguments, the views, are null; the analytics
			// singleton and the player fill the rest.
			return new StandardKernel(new PromoDependencies(), new UtilityModule(null, null, null,
				global::DorveRo.Analytics.Singleton<global::DorveRo.Analytics.UniversalAnalyticsManager>.Instance, player));
		}

		/// <summary>
		/// A PromosConfig with a sale, its bottom banner and a low-funds pricing group, built with LiteConfig's Create methods;
		/// withUngrouped, also a sale and a banner that have no group yet.
		/// </summary>
		static PromosConfig Promos(bool withUngrouped = false)
		{
			// In FlatBuffers, strings and vectors must be written before the table that refers to
			// them. Passing CreateString and Create…Vector calls as arguments does this, because
			// the arguments are evaluated before each Create call begins its table.
			var b = new FlatBufferBuilder(256);
			var saleGroup = PromotionGroup.CreatePromotionGroup(b, b.CreateString("sale1"), b.CreateString(""), b.CreateString("WEEKEND SALE"));
			var sale = TimedPromotion.CreateTimedPromotion(b, b.CreateString("SalePricing"), TimedPromotion.CreateGroupsVector(b, new[] { saleGroup }));
			var bannerGroup = BottomBannerGroup.CreateBottomBannerGroup(b, b.CreateString("sale_a"), b.CreateString(""), 1);
			var banner = BottomBanner.CreateBottomBanner(b, b.CreateString("SaleBanner"), BottomBanner.CreateGroupsVector(b, new[] { bannerGroup }));
			var lowFundsGroup = LowFundsBundleGroup.CreateLowFundsBundleGroup(b, b.CreateString("b"), 2, 3);
			var lowFunds = LowFundsBundle.CreateLowFundsBundle(b, b.CreateString("LowFundsPricingTest1"), LowFundsBundle.CreateGroupsVector(b, new[] { lowFundsGroup }));
			var sales = new List<Offset<TimedPromotion>> { sale };
			var banners = new List<Offset<BottomBanner>> { banner };
			if (withUngrouped)
			{
				sales.Add(TimedPromotion.CreateTimedPromotion(b, b.CreateString("SpringPricing"), TimedPromotion.CreateGroupsVector(b, new Offset<PromotionGroup>[0])));
				banners.Add(BottomBanner.CreateBottomBanner(b, b.CreateString("SpringBanner"), BottomBanner.CreateGroupsVector(b, new Offset<BottomBannerGroup>[0])));
			}
			// LowFundsBundlesOffset is given by name, so the config's other optional vectors keep
			// their defaults.
			var promos = PromosConfig.CreatePromosConfig(b, PromosConfig.CreateTimedPromotionsVector(b, sales.ToArray()),
				PromosConfig.CreateBottomBannersVector(b, banners.ToArray()), LowFundsBundlesOffset: PromosConfig.CreateLowFundsBundlesVector(b, new[] { lowFunds }));
			// The root SlotsDataModel holds only the PromosConfig and finishes the buffer. The
			// bytes are then read back through its accessors, the way a loaded config would be
			// read.
			SlotsDataModel.FinishSlotsDataModelBuffer(b, SlotsDataModel.CreateSlotsDataModel(b, PromosConfigOffset: promos));
			return SlotsDataModel.GetRootAsSlotsDataModel(new ByteBuffer(b.SizedByteArray())).PromosConfig;
		}

		/// <summary>The game's billing manager with these products registered (the chip packs by default), answering to buyer.</summary>
		static IUnityIAP Billing(Buyer buyer, IEnumerable<string> products = null)
		{
			// The billing singleton is shared with the game, which is why the tests hand it back
			// to the store when they are done.
			IUnityIAP billing = Singleton<IUnityIAP, UnityIAPManager>.Instance;
			billing.Initialize(buyer, null);
			billing.BeginAddProducts();
			// With no list given, the six chip packs credit.1 to credit.6 are registered, all as
			// consumables.
			foreach (string id in products ?? Enumerable.Range(1, 6).Select(i => "com.dorvero.myvegas.credit." + i))
				billing.AddProduct(id, id, UnityEngine.Purchasing.ProductType.Consumable);
			billing.EndAddProducts(() => { });
			// Registration must have finished by the time EndAddProducts returns, or the tests
			// built on this billing fail here.
			Assert.True(billing.IsInitialized());
			return billing;
		}

		/// <summary>Hears what billing tells the game; confirms each purchase in its callback, or later when told.</summary>
		class Buyer : IUnityIAPConsumer
		{
			public readonly List<string> Heard = new List<string>();
			public ProductCollection Products;
			public bool ConfirmLater;
			Action confirm;

			public void OnReceiveProducts(ProductCollection productCollection) { Products = productCollection; }

			public void OnPurchaseComplete(Product product, Action onConsumptionComplete, bool isAttemptedForceRecovery = false)
			{
				Heard.Add("bought " + product.definition.id);
				// Only the latest purchase's callback is kept. Confirm before any purchase would
				// call null and throw NullReferenceException.
				confirm = onConsumptionComplete;
				if (!ConfirmLater) Confirm();
			}

			public void Confirm() { confirm(); }

			public void OnPurchaseRecovered(Product product, Action onConsumptionComplete) { Heard.Add("recovered " + product.definition.id); }

			public void OnPurchaseFailure(Product product, PurchaseFailureReason error) { Heard.Add("failed " + product.definition.id + " " + error); }
		}

		static RewardsManager Fetch(RewardsServer server, bool facebookLoggedIn, out Func<int> ready)
		{
			// RewardsManager is a singleton, so each Fetch reuses it and only swaps its server.
			RewardsManager rewards = Singleton<RewardsManager>.Instance;
			rewards.RewardServer = server;
			int count = 0;
			// Each Fetch counts into its own counter through the returned ready function, so
			// counts from earlier fetches do not mix in.
			RewardsManager.RewardsViewDataReadyHandler onReady = () => count++;
			rewards.RewardsViewDataReady += onReady;
			rewards.FetchRewardsData(null, facebookLoggedIn);
			ready = () => count;
			return rewards;
		}

		/// <summary>Answers from its own partners, rewards and restrictions; the restrictions can be held back and sent later.</summary>
		class RewardsServer : IRewardsServer
		{
			/// <summary>
			/// Both partners start with a property image and a logo link; tests blank one of them
			/// to drop a partner.
			/// </summary>
			public readonly List<RewardPropertyData> Properties = new List<RewardPropertyData>
			{
				new RewardPropertyData { Id = 1, PropertyImageUrl = "http://127.0.0.1/cdn/rewards/property1.png", LogoImageUrl = "http://127.0.0.1/cdn/rewards/logo1.png" },
				new RewardPropertyData { Id = 2, PropertyImageUrl = "http://127.0.0.1/cdn/rewards/property2.png", LogoImageUrl = "http://127.0.0.1/cdn/rewards/logo2.png" },
			};
			public bool HoldRestrictions;
			Action sendRestrictions;

			public void Rewards_GetPropertyData(Vector2? location, Action<IList<IRewardPropertyData>> successCallback, Action failureCallback)
			{
				successCallback(Properties.Cast<IRewardPropertyData>().ToList());
			}

			public void Rewards_GetAvailable(Vector2? location, Action<IList<IAvailableReward>> successCallback, Action failureCallback)
			{
				successCallback(new List<IAvailableReward>
				{
					Reward(3, 2, "Stay", 2500m), Reward(2, 1, "Tickets", 900m), Reward(1, 1, "Buffet", 400m),
				});
			}

			public void Rewards_GetRewardPartnerRestrictions(Action<IList<IRewardRestriction>> successCallback, Action failureCallback)
			{
				// The callback is kept, so SendRestrictions can answer later. Calling
				// SendRestrictions before this request would call null.
				sendRestrictions = () => successCallback(new List<IRewardRestriction>
				{
					new RewardRestriction { PartnerId = 1, PartnerName = "Partner A", SlotTotalCount = 3 },
					new RewardRestriction { PartnerId = 2, PartnerName = "Partner B", SlotTotalCount = 3 },
				});
				if (!HoldRestrictions) SendRestrictions();
			}

			public void SendRestrictions() { sendRestrictions(); }

			static IAvailableReward Reward(int id, int property, string name, decimal value)
			{
				// PartnerName follows the property: property 1 is Partner A, any other is Partner
				// B.
				return new AvailableReward { Id = id, TypeId = 1, PropertyId = property, Name = name, PartnerName = property == 1 ? "Partner A" : "Partner B", Value = value };
			}

			/// <summary>
			/// Details for a reward are refused at once through the failure callback.
			/// </summary>
			public void Rewards_GetDetailsForReward(int rewardId, Action<IAvailableRewardDetails> successCallback, Action failureCallback) { failureCallback(); }
			/// <summary>
			/// A purchase fails at once, with a null error response.
			/// </summary>
			public void Rewards_PurchaseReward(int rewardId, string firstName, string lastName, string email, Action<IPurchasedReward> successCallback, Func<IRewardPurchaseErrorResponse, bool> failureCallback) { failureCallback(null); }
			public void Rewards_GetPurchasedRewards(Action<IList<IPurchasedReward>> successCallback, Action failureCallback) { failureCallback(); }
			public void Rewards_CancelReward(int transactionId, Action<decimal> successCallback, Action failureCallback) { failureCallback(); }
		}
	}
}
