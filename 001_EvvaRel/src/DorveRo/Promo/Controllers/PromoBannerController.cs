using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

using Ninject;
using DorveRo.Segmentation;

using DorveRo.Analytics;
using DorveRo.Promo.Components;
using DorveRo.Promo.Factories;
using DorveRo.Promo.ObjectAdapters;
using DorveRo.Promo.Utils;
using DorveRo.Promo.ViewModels;

namespace DorveRo.Promo.Controllers
{
	/// <summary>
	/// Shows the bottom promo banner on listed screens, reloads it on login and logout, and reports
	/// presses before opening the store.
	/// </summary>
	public class PromoBannerController : PromoController, IPromoController
	{
		const string PROMO_BANNER = "promobanner";
		PromoBanner _bannerView;

		PromoBannerData _currentPromoBanner;
		IPromoModelFactory _modelFactory;
		PromoType _bannerType = PromoType.BANNER;
		int ? _previousMaximum = null;
		bool _failedToDownload = false;

		IEnumerator _loadingAsset;


		/// <summary>
		/// Screens where the banner may show; names are compared in lower case.
		/// </summary>
		private static List<string> _displayList = new List<string>() { "home", "journey", "games", "moregames" };

		public PromoBannerController(IPromoModelFactory modelFactory, DorveRo.DI.Utils.IViewUtilityFacade facade)
			: base(facade)
		{
			Console.WriteLine("PromoBannerController Created");
			this._modelFactory = modelFactory;
			Console.WriteLine("Has Model Factory");
			// Subscribes to HUD and social events for the controller's whole life; nothing shown
			// unsubscribes.
			ViewModel = (this._modelFactory != null) ? this._modelFactory.GetActiveModel((int)_bannerType) : null;
			Console.WriteLine("Done assigning ViewModel");
			SetUpListeners();
		}

		//RETURNS WHAT LOADED FROM FILE OR OTHER OBJECT
		public PromoBannerData BannerData { get { return _currentPromoBanner; } }

		public int ? PreviousMaximum
		{
			get { return _previousMaximum; }
			set { _previousMaximum = value; }
		}

		// Overridden function to determine what controller can be called for this view
		public override bool IsBanner { get { return true; } }

		public Texture2D BannerImage { get; protected set; }

		public void updateViewModel()
		{
			ViewModel = (_modelFactory != null) ? _modelFactory.GetActiveModel((int)_bannerType) : null;
		}
		public override void InitializeView(IPromoObject promoObject = null, Action<string> updateBundleCallback = null)
		{
			if (promoObject != null)
			{
				var banner = promoObject as PromoBanner;
				if (!promoObject.TestableObject())
				{
					banner.Init(this);
				}
				base.InitializeView(promoObject, updateBundleCallback);
			}
			else if (_loadingAsset == null && _bannerView == null)
			{
				InitiatePromoAssetSetup();
			}
			else if (_bannerView != null) //cleans up previous bundle to allow for a new promo
			{
				_bannerView.Release();
				InitiatePromoAssetSetup();
			}
			else
			{
				Trace.TraceWarning("A problem occurred trying to display the promo banner");
			}


		}

		public void DisplayStore(string lastStoreViewSource)
		{
			MainView.DisplayStore(lastStoreViewSource);
		}

		public void HandlePromoData(PromoBannerData bannerData)
		{
			if (bannerData != null)
			{
				// The error handler is removed and added again so it is never attached twice.
				_loadingAsset = null;
				EventManager.AssetBundleError -= AssetBundleLoadError;
				_currentPromoBanner = bannerData;
				ReleaseLoadingCoroutine();
				// After a failed download the banner was already added from the error path, so it
				// is not added again; the flag is cleared for the next try.
				if (!_failedToDownload)
				{
					EventManager.AssetBundleError += AssetBundleLoadError;

					MainView.AddPromoBanner(HandleBannerAdded);
				}
				else
				{
					_failedToDownload = false;
				}
			}

		}

		IEnumerator LoadBannerAsset()
		{
			var bundleName = GetBundleName();
			// An empty bundle name means the built-in default banner, which is added with no
			// download.
			var bundle = string.IsNullOrEmpty(bundleName) ? "none" : bundleName;

			if (bundle != "none")
			{
				EventManager.AssetBundleError += AssetBundleLoadError;

				yield return AssetBundleManager.GetAssetFromBundle<PromoBannerData>(bundle, PROMO_BANNER, HandlePromoData, true);

				if (ViewModel.IsLeanplum)
				{
					string imageByteStringData = ((PromoBannerViewModel)ViewModel).WWWImageLinkOrData;
					// Leanplum models carry the image as Base64 text; invalid text makes Convert
					// throw.
					byte[] fileData = Convert.FromBase64String(imageByteStringData);
					// The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
					// image.
					Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
					tex.LoadImage(fileData);
					tex.name = "PromoBanner";
					BannerImage = tex;
				}
				else
				{
					UnityEngine.Debug.LogWarning("IS NOT LEANPLUM");
				}
			}
			/*Audit hange for assetBundles that dont have bundleNames like for init these are default and come with game so make sure banners caan init as the defaults*/
			else
			{
				//Security check for the bundle name sometimes its blank super random
				MainView.AddPromoBanner(HandleBannerAdded);
			}

		}

		void AssetBundleLoadError(string bundle, string assetPath, string extraLog, bool shouldShowDialogue)
		{
			// Only errors for this controller's bundle mark the download failed; banner errors
			// from other bundles just unsubscribe.
			if (bundle == GetBundleName())
			{
				_failedToDownload = true; //for edge case so we wont wipe out info for another promo bundle currently in use
				ReleaseLoadingCoroutine();//cleans our current loading state
				EventManager.AssetBundleError -= AssetBundleLoadError;
				Trace.TraceWarning("Couldn't load ASSET for {0} this is not a crashing error", bundle);
				// This is going to keep the controller active waiting for a new bundle.
				MainView.AddPromoBanner(HandleBannerAdded);
			}
			else if (assetPath.ToLower().Contains(PROMO_BANNER) && bundle != GetBundleName())
			{
				EventManager.AssetBundleError -= AssetBundleLoadError;
				Trace.TraceWarning("Couldn't load ASSET {0} at PATH {1}", bundle, assetPath);
			}

		}

		void InitiatePromoAssetSetup()
		{
			_loadingAsset = LoadBannerAsset();
			while (_loadingAsset.MoveNext())
			{
				if (_loadingAsset.Current != null)
				{
					Trace.TraceInformation("LOADING ASSET >> OBJECT {0}", _loadingAsset.Current);
				}
			}
		}

		void HandleBannerAdded(GameObject bannerObject)
		{
			ReleaseLoadingCoroutine();//takes us out if loading state
			var existingView = bannerObject.GetComponent<PromoBanner>();
			if (existingView != null)
			{
				EventManager.AssetBundleError -= AssetBundleLoadError;
				_bannerView = existingView;
				if (!_bannerView.TestableObject())
				{
					_bannerView.Init(this);
				}
				base.InitializeView(_bannerView);
				ShowView(string.Empty);
			}
		}

		public override bool HasView()
		{
			return base.HasView();
		}

		public override void ReleaseView()
		{

			// The texture was created here, so it is destroyed here to free its memory.
			UnityEngine.Object.Destroy(BannerImage);
			BannerImage = null;
			base.ReleaseView();

			if (_failedToDownload)
			{
				// A failed download is retried once the view is released, so the retry's texture
				// and banner are kept.
				InitiatePromoAssetSetup();
			}
		}

		public void SetUpButtonAnalytics(ScalingButton button)
		{
			button.ButtonPressedEvent += btn =>
			{
				// The source is saved first because both analytics calls and the store read it.
				AnalyticsConfig.LastStoreViewSource = Views.GetTopViewName() + "_PromoBanner";

				//View ID 417
				Analytics.LogEventWithParameters(
					ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.HUD_PromoBanner_View),
					new Dictionary<string, string>
					{
					{ "st2", AnalyticsConfig.LastStoreViewSource },
					{ "st3","Store_Promo"}
					});

				Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.PROMO_BANNER_SHOW, new Dictionary<string, object>
				{
					{ "view", Views.GetTopViewName() }
				});

				DisplayStore(AnalyticsConfig.LastStoreViewSource);
			};
		}

		private void ReleaseLoadingCoroutine()
		{
			// Only drops the reference; stepping is synchronous, so there is nothing left running
			// to stop.
			if (_loadingAsset != null)
				_loadingAsset = null;
		}
		/**SET UP LISTENERS AND EVENT HANDLERS**/
		private void SetUpListeners()
		{
			//LISTEN FOR VIEWS ONSHOW AND ONHIDE
			MainView.OnHUDShown += OnShow;
			MainView.OnHUDHidden += OnHide;
			Social.OnLogin += OnRefresh;
			Social.OnLogout += OnRefresh;
		}

		//OnShow Logic Check
		void OnShow(object sender, EventArgs e)
		{
			if (_bannerView == null)
			{
				if (CanShowBanner())
				{
					this.InitializeView();
				}
			}
			else if (_bannerView != null && !_bannerView.IsOnScreen && CanShowBanner())
			{
				this.InitializeView();
				this.ShowView();
			}


		}

		//Onhide Logic Check
		void OnHide(object sender, EventArgs e)
		{
			// Leaving an allowed view frees the banner and its texture; it is rebuilt on the next
			// OnShow.
			if (_bannerView != null && _bannerView.IsOnScreen)
			{
				HideView();
				ReleaseView();
			}
		}

		public void OnRefresh(System.Object obj, System.EventArgs args)
		{
			ReleaseView();
			InitializeView();
		}
		/// <summary>
		/// Checks current view to see if our promo is supposed to display on that view or not
		/// </summary>
		private bool CanShowBanner()
		{
			var viewName = Views.GetTopViewName();

			// With the GamesViewFilter test on, the "games" view is excluded even though it is in
			// the list.
			if (GameManager.GetInstance().isTestActive("GamesViewFilter", "On", true) && viewName.ToLowerInvariant() == "games")
			{
				return false;
			}

			return _displayList.Contains(viewName.ToLowerInvariant());
		}
	}
}
