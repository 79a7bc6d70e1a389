/*
 * Drives a cross-promotion dialog. ShowView only selects the view model by name from the model
 * factory. InitializeView either wires an existing dialog, or, when a bundle name is set, loads
 * CrossPromoData from that bundle, then the dialog prefab from "main", applies the data to it and
 * shows it. The loading enumerators are stepped by MoveNext loops on the calling thread, not
 * scheduled as Unity coroutines. ExecuteButtonAction logs analytics, plays a sound, goes home and
 * opens the store link for the platform.
 */
using DorveRo.Analytics;
using DorveRo.Network;
using DorveRo.Promo.Components;
using DorveRo.Promo.Factories;
using DorveRo.Promo.ObjectAdapters;
using DorveRo.Promo.Utils;
using DorveRo.Promo.ViewModels;
using DorveRo.Segmentation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using DorveRo.DI.Utils;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace DorveRo.Promo.Controllers
{
	public class CrossPromoController : PromoController, IPromoController
	{
		public CrossPromoData Data { get; protected set; }
		/// <summary>
		/// IOS, AMAZON and ANDROID take 0, 1 and 2 by order; EDITOR is explicitly -1.
		/// </summary>
		enum Platform { IOS, AMAZON, ANDROID, EDITOR = -1 }

		const string CROSS_PROMO_DATA = "crosspromodata";

		CrossPromoDialog _dialog;

		IPromoModelFactory _modelFactory;
		/// <summary>
		/// Private and not changed anywhere in this class, so GetURL always receives ANDROID.
		/// </summary>
		int _platform = (int)Platform.ANDROID;

		public CrossPromoController(IPromoModelFactory modelFactory, IViewUtilityFacade facade) : base(facade)
		{
			_modelFactory = modelFactory;
			// Stays null until ShowView fetches a model, and Model and ExecuteButtonAction read
			// it.
			ViewModel = null;
		}

		public CrossPromoViewModel Model
		{
			get { return ViewModel as CrossPromoViewModel; }
		}

		public override bool IsCrossPromo { get { return true; } }

		public override void InitializeView(IPromoObject promoObject, Action<string> updateBundleCallback)
		{
			if (promoObject != null)
			{
				Console.WriteLine("HAS PROMO OBJECT");
				var dialog = promoObject as CrossPromoDialog;
				// A testable object gets neither Init nor the base registration.
				if (!promoObject.TestableObject())
				{
					_dialog = dialog;
					_dialog.Init(this);

					base.InitializeView(_dialog, updateBundleCallback);
				}
				Console.WriteLine("Calling Base Initialize View....");
			}
			else
			{
				Console.WriteLine("NO OBJECT BUILDING FRESH");

				var bundleName = GetBundleName();
				if (!string.IsNullOrEmpty(bundleName))
				{
					// The loop only logs each yielded value; nested enumerators or yield
					// instructions it yields are not run or awaited.
					IEnumerator e = LoadPromoData();
					while (e.MoveNext())
					{
						Console.WriteLine("Waiting for promoImage..");
						if (e.Current != null)
						{
							Console.WriteLine(string.Format("OBJECT {0}", e.Current));
						}
					}
				}
			}

		}

		public override void ShowView(string viewName = "")
		{
			ViewModel = _modelFactory.GetCrossPromoModelByName(viewName);
		}

		public override void HideView()
		{
			// Always end with the base call.
			base.HideView();
		}

		IEnumerator LoadPromoData()
		{
			yield return AssetBundleManager.GetAssetFromBundle<CrossPromoData>(GetBundleName(), CROSS_PROMO_DATA, SetPromoImage);
		}

		/// <summary>
		/// Data must be stored before LoadPromoObject, because SetBlockerView applies it to the new
		/// dialog.
		/// </summary>
		private void SetPromoImage(CrossPromoData data)
		{
			Data = data;
			//added coroutine for display
			IEnumerator e = LoadPromoObject();
			while (e.MoveNext())
			{
				var itterator = e.Current;
				if (itterator != null)
				{
					Console.WriteLine(string.Format("OBJECT {0}", itterator));
				}
			}
		}

		IEnumerator LoadPromoObject()
		{
			var bundle = "main";
			var path = "prefabs/Dialogs/CrossPromoDialog";

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, path, SetBlockerView);
		}

		private void SetBlockerView(GameObject go)
		{
			var InstanceGo = UnityEngine.Object.Instantiate(go);
			_dialog = InstanceGo.GetComponent<CrossPromoDialog>();
			// Requires the prefab to carry a CrossPromoDialog component.
			Data.apply(_dialog.transform);

			Trace.TraceInformation("DIALOG EXISTS");

			if (!_dialog.TestableObject())
			{
				_dialog.Init(this);
			}

			base.InitializeView(_dialog, null);
			// Calls the base ShowView directly, so this class's override does not run and
			// ViewModel is not replaced.
			base.ShowView( string.Empty );
		}

		public void ExecuteButtonAction()
		{
			//Analytics Code Here
			Analytics.LogEventWithParameters(
			ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.HUD_InviteFriend_View),
			new Dictionary<string, string>
			{
			{ "st2", AnalyticsConfig.LastStoreViewSource }
			});

			Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.NEW_DISPLAY_CROSS_PROMO,new Dictionary<string, object>
			{
				{ "app", Model.PromoID }, //This is the app id puropses
				{"platform",GetPlatform()} //The platform its shown on
			});

			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_settings_button_toggle);
            EventManager.OnTransitionToHome();
			// Analytics, the Leanplum event, the sound and the home transition all happen before
			// the URL opens. A failure to open is only traced, with the platform and promo id.
			try
			{
				Application.OpenURL(GetURL((Platform)_platform));
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Couldn't open URL for {0} {1} for app {2}", (Platform)_platform, GetPlatform(), Model.PromoID);
				Trace.TraceWarning("EXCEPTION {0}", e);
			}
		}

		/// <summary>
		/// Always reports ANDROID, whatever _platform holds.
		/// </summary>
		Platform GetPlatform()
		{
			int tempPlatform = (int)Platform.ANDROID;

			return (Platform)tempPlatform;
		}

		string GetURL(Platform platform)
		{
			switch (platform)
			{
			case Platform.AMAZON:
				return Model.AmazonURL;
			case Platform.ANDROID:
				return Model.AndroidURL;
			case Platform.IOS:
				return Model.iOSUrl;
			// EDITOR and unknown values build a web search from the platform name and the
			// upper-cased PromoID. For example, PromoID "app" gives the search words DORVERO,
			// ANDROID and APP.
			case Platform.EDITOR:
				return "https://www.google.com/#q=DORVERO+" + GetPlatform() + "+" + Model.PromoID.ToUpper();
			default:
				return "https://www.google.com/#q=DORVERO+" + GetPlatform() + "+" + Model.PromoID.ToUpper();

			}
		}
	}
}
