/*
 * Drives a promo blocker dialog. It picks the active blocker view model from the model factory, or
 * a named override accepted by ShowView, and loads a PromoBlockerData asset from that model's
 * bundle. It then loads and instantiates the dialog prefab from the "main" bundle, or reuses an
 * existing dialog, and shows it. Loading runs as iterators drained by hand and chained through
 * callbacks: InitializeView, LoadPromoImage, SetPromoData, LoadPromoObject, SetBlockerView,
 * DisplayBlockerView. The _hasBeenReleased flag stops later steps. Button and close handlers send
 * the player to a screen or URL and report tracking to analytics and Leanplum.
 */
namespace DorveRo.Promo.Controllers
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using UnityEngine;
	using Components;
	using ObjectAdapters;
	using ViewModels;
	using Analytics;
	using Segmentation;
	using Factories;
	using Network.Models;
	using DorveRo.DI.Utils;
	using Utils;
	using System.Linq;

	public class PromoBlockerController : PromoController, IPromoController
	{
		const string PROMO_DATA = "promoblockerdata";
		enum App_Platform
		{
			ANDROID,
			AMAZON,
			IOS,
			EDITOR = -1
		}
		private enum TrackingEvent
		{
			SHOW,
			CLICK,
			CLOSE,
			NONE = -1
		}
		
		private App_Platform _platform;
		IPromoElementFactory _dependencyFactory;
		PromoBlockerDialog _dialogView;
		IPromoModelFactory _modelFactory;
		IPlayerPrefsAdapter _prefsAdapter;
		IPlayerProgressManager _progress;
		PromoBlockerData _imageData;
		SubViewController _targetSubView;
		string _targetGameName;
		IEnumerator _loadPromoImageRoutine;
		IEnumerator _loadPromoObjectRoutine;
		bool _hasBeenReleased;
		bool _specifiedBlocker = false;

		private PromoType _blockerType = PromoType.BLOCKER;

		/// <summary>
		/// The order matters: GetCallToActionID casts an entry's index straight to
		/// EventCallToAction, so "Journey" gives 2; reordering or inserting entries changes which
		/// action a model triggers.
		/// </summary>
		static List<string> _callToActionList = new List<string>()
		{
			"Dismiss",
			"Game",
			"Journey",
			"Rewards",
			"Store",
			"Download"
		};

		/// <summary>
		/// Indexed by the TrackingEvent value, so SHOW (0), CLICK (1) and CLOSE (2) must stay in
		/// the same order as these entries.
		/// </summary>
		static TrackingCommon[] _trackingEvents = new TrackingCommon[3]
		{
			TrackingCommon.PRINTED_PROMO_SHOW,
			TrackingCommon.PRINTED_PROMO_CLICK,
			TrackingCommon.PRINTED_PROMO_CLOSE,
		};

		public PromoBlockerData ImageData
		{
			get { return _imageData; }
		}

		public PromoBlockerViewModel BlockerModel
		{
			get { return ViewModel as PromoBlockerViewModel; }
		}

		public Texture2D BlockerImage { get; protected set; }

		public override bool IsBlocker
		{
			get { return true; }
		}
		
		public PromoBlockerController(IPromoModelFactory modelFactory, IPlayerUtilityFacade playerUtil, IViewUtilityFacade facade, IPromoElementFactory dependencyFactory) : base(facade)
		{
			System.Console.WriteLine("PromoBlockerController Created");
			_dependencyFactory = dependencyFactory;
			_prefsAdapter = playerUtil.PlayerPrefs;
			_progress = playerUtil.PlayerProgress;
			_modelFactory = modelFactory;
			_platform = Application.platform == RuntimePlatform.IPhonePlayer ? App_Platform.IOS : App_Platform.ANDROID;
			// A null factory leaves ViewModel null, so GetBundleName returns empty until a model
			// is set.
			ViewModel = _modelFactory != null ? _modelFactory.GetActiveModel((int)_blockerType) : null;
			System.Console.WriteLine("Done creating Controller");
		}

		public override void InitializeView (IPromoObject promoObject = null, Action<string> updateBundleCallback = null)
		{ 
			if (promoObject != null)
			{
				System.Console.WriteLine ("HAS PROMO OBJECT");
				PromoBlockerDialog blocker = promoObject as PromoBlockerDialog;
				
				// A testable object is not adopted as the dialog and the base view is not
				// initialized, so View stays unchanged in that case.
				if (!promoObject.TestableObject ())
				{
					_dialogView = blocker;
					_dialogView.Init(this);
					base.InitializeView (_dialogView, updateBundleCallback);
				}

				System.Console.WriteLine ("Calling Base Initialize View....");
			} 
			else
			{
				// A fresh build clears the released flag so LoadPromoImage and SetPromoData run
				// again after an earlier ReleaseView or bundle error.
				if (_hasBeenReleased)
					_hasBeenReleased = false;

				System.Console.WriteLine("NO OBJECT BUILDING FRESH");
			
				var _currentModel = ViewModel;
				PromoViewModel _model;

				// When ShowView accepted a named override, _specifiedBlocker keeps that model
				// instead of replacing it with the factory's active one.
				if (!_specifiedBlocker)
				{
					_model = _modelFactory.GetActiveModel((int)_blockerType);

					if (_currentModel != null && _model != null)
					{
						System.Console.WriteLine("CURRENT {0} NEW {1}", _currentModel.PromoID, _model.PromoID);
						Trace.TraceInformation("CURRENT {0} NEW {1}", _currentModel.PromoID, _model.PromoID);
					}
				
					// If the factory has no active blocker, _model is null and differs from a
					// non-null current model, so ViewModel becomes null; GetBundleName then
					// returns empty and the close actions run below.
					ViewModel = (ViewModel as PromoViewModel != _model ? _model : _currentModel);
				}
			
				var bundle = GetBundleName();

				if (!string.IsNullOrEmpty(bundle))
				{
					_loadPromoImageRoutine = LoadPromoImage();

					// The iterator is drained directly on this call, not started as a Unity
					// coroutine; LoadPromoImage yields once, so the loop only issues the bundle
					// request and logs what it yields.
					while (_loadPromoImageRoutine.MoveNext())
					{
						System.Console.WriteLine("Waiting for promoImage..");
						if (_loadPromoImageRoutine.Current != null)
							System.Console.WriteLine(string.Format("OBJECT {0}", _loadPromoImageRoutine.Current));
						
					}
				} 
				else if (OnCloseActions != null)
					OnCloseActions();
			}
		}

		private IEnumerator LoadPromoObject()
		{
			if (!_hasBeenReleased && _dialogView == null)
			{
				var path = "Prefabs/Dialogs/EventBlockerDialog";
				string bundle = "main";
				
				// Subscribed before the request so a failed prefab load reaches
				// AssetBundleLoadError, whose second branch then unsubscribes.
				EventManager.AssetBundleError += new EventManager.AssetBundleErrorHandler(AssetBundleLoadError);

				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(bundle, path, SetBlockerView);

			} 
			else if (!_hasBeenReleased && _dialogView != null)
			{
				DisplayBlockerView();
				yield return null;
			}

			else 
			{
				yield return null;
			}
		}
		
				
		private void SetBlockerView(GameObject go)
		{
			if (go != null)
			{
				// Removing a new delegate instance works because delegates compare equal by target
				// and method.
				EventManager.AssetBundleError -= new EventManager.AssetBundleErrorHandler(AssetBundleLoadError);

				GameObject dialog = GameObject.Instantiate(go);
				_dialogView = dialog.GetComponent<PromoBlockerDialog>();

				// Applies the loaded promo data to the new dialog's transform before it is shown.
				if (_imageData != null)
					_imageData.apply (_dialogView.transform);
				
				// Leanplum models carry the image as base64 text, decoded synchronously by
				// UpdateBlockerImage; the last non-null yield becomes BlockerImage.
				if (ViewModel.IsLeanplum)
				{
					var imageUrl = BlockerModel.WWWImageLinkOrData;
					var request = UpdateBlockerImage(imageUrl);
					while (request.MoveNext())
					{
						if (request.Current != null)
						{
							BlockerImage = request.Current;
						}
					}
				}

				// Clearing the routine fields means HasView now answers from _dialogView instead
				// of from pending loads.
				ReleaseCoroutines();
				
				System.Console.WriteLine("BLOCKER DIALOG EXISTS");
				DisplayBlockerView();
			}
		}
		
		IEnumerator<Texture2D> UpdateBlockerImage(string imageUrl)
		{
			// Convert.FromBase64String throws FormatException on text that is not valid base64;
			// the 2x2 texture is resized by LoadImage to the decoded image.
			byte[] fileData = Convert.FromBase64String(imageUrl);
			
			Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
			tex.LoadImage(fileData);
			
			tex.name = "PromoBlocker";
			
			yield return tex;
		}
		


		/// <summary>
		/// Callback for a WWWImageGet request; it copies the downloaded image into the texture of
		/// the "BlockerSprite" child and removes the cache entry whether or not that copy
		/// succeeded.
		/// </summary>
		private void OnImageLoadSuccess(WWW connection, string imageUrl, Texture2D texture)
		{	
			try 
			{
				var id = "BlockerSprite";
				var go = GameObjectUtils.FindChildRecursive(_dialogView.innerContentArea, id);

				if (go != null)
				{
					SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
					connection.LoadImageIntoTexture (spriteRenderer.material.mainTexture as Texture2D);
				}
			}
			catch (Exception e) 
			{
				Trace.TraceError("OnImageLoadSuccess: Error loading preview reward image[" + imageUrl + "]: " + e);
			}
			
			WWWImageGet.instance.RemoveEntryForKey(imageUrl);
		}
		
		private void OnImageLoadFailed(string imageUrl, string error)
		{
			Trace.TraceInformation("OnImageLoadFailed TEST: this[" + this + "]");
			Trace.TraceError("OnImageLoadFailed: Error loading preview reward image[" + imageUrl + "]: " + error);
			// Both outcomes remove the cache entry so the same URL can be requested again.
			WWWImageGet.instance.RemoveEntryForKey(imageUrl);
		}
		
		private void DisplayBlockerView()
		{
			if (!_dialogView.TestableObject())
			{
				_dialogView.Init(this);
				
				// The cancel callback only wraps OnCloseActions when close actions were registered
				// before display.
				if (OnCloseActions != null && _dialogView != null)
				{
					Action<Dialog> onClosedActions = delegate(Dialog unityDialog) 
					{
						OnCloseActions();
					};
					
					_dialogView.SetCancelCallback(onClosedActions);
				}
			}

			// Order matters: the base builds the view, ShowView with an empty name shows it, then
			// the show time is stored and the SHOW event is sent.
			base.InitializeView(_dialogView);
			ShowView();
			SetBlockerShown();
			HandleTrackingEvent(TrackingEvent.SHOW);
		}

		public override void ShowView(string viewName = "")
		{
			// An empty name shows the current view; a name tries to swap the model instead.
			if (string.IsNullOrEmpty(viewName))
			{
				base.ShowView(viewName);
			} 
			else 
			{
				var model = _modelFactory.GetPromoBlockerModelByName(viewName);
				
				// This branch only swaps the model and shows nothing itself; the override takes
				// effect on the next InitializeView without a promo object.
				if (CanShowOverride(viewName) && model != null)
				{
					Trace.TraceInformation("Overriding to display PROMO {0}", model.PromoID);
					ViewModel = model;
					_specifiedBlocker = true;
				}
				else 
				{
					Trace.TraceInformation("Specified model for {0} doesn't exist, defaulting to normal behavior" +
											"\nTry adding a model for {0} to the liteconfig", viewName);
					_specifiedBlocker = false;
					base.ShowView();
				}
			}
		}
		
		public void PushDialogToManager(GameObject dialogObject)
		{
			if (dialogObject != null)
			{
     		    // When VIP is enabled, the dialog is pushed only after ForceCloseVIP runs the
     		    // action, so the two dialogs never open together.
     		    var control = _dependencyFactory.GetElement<SlotsMetaControllers>();

				var action = new Action(() => {Dialogs.AddDialog(dialogObject);});
				
				if (control != null && control.VIPIsEnabled)
				    control.VIP.ForceCloseVIP(action);
				
				//if there is no vip controller or vip is disabled, just go ahead and push the dialog
				else action();
			}
		}
				
		/// <summary>
		/// Matches case-insensitively against the player's promos. With viewName "Summer", a promo
		/// with Id "SUMMER" and Group "A" returns true; the same promo with Group "Off" is skipped,
		/// as is any promo missing an Id or Group.
		/// </summary>
		bool CanShowOverride(string viewName)
		{
			var promos = _progress.promos;
			var lowerPromoName = viewName.ToLowerInvariant();

			foreach (var promo in promos) 
			{
				bool hasValidPromo = 
					(!string.IsNullOrEmpty(promo.Id) && 
					 !string.IsNullOrEmpty(promo.Group));

				bool canShowPromo = 
					(hasValidPromo && 
					 promo.Group.ToLowerInvariant() != "off");

				bool isViewname = (hasValidPromo && promo.Id.ToLowerInvariant() == lowerPromoName);
				
				if (isViewname && canShowPromo)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Callback for the PromoBlockerData asset: it stores the data, removes the error handler
		/// added by LoadPromoImage, then drains LoadPromoObject to load or reuse the dialog.
		/// </summary>
		private void SetPromoData(PromoBlockerData data)
		{
			if (!_hasBeenReleased)
			{
				if (BlockerModel.IsLeanplum)
				{
					data.isLeanplum = true;
				}

				EventManager.AssetBundleError -= new EventManager.AssetBundleErrorHandler(AssetBundleLoadError);
				_imageData = data;
				_loadPromoObjectRoutine = LoadPromoObject();
			
				while (_loadPromoObjectRoutine.MoveNext())
				{
					var result = _loadPromoObjectRoutine.Current;
					if (result != null)
						System.Console.WriteLine(string.Format("OBJECT {0}", result));
				}
			}
		}
		
		private IEnumerator LoadPromoImage()
		{
			if (!_hasBeenReleased)
			{
				EventManager.AssetBundleError += new EventManager.AssetBundleErrorHandler(AssetBundleLoadError);

				yield return AssetBundleManager.GetAssetFromBundle<PromoBlockerData>(GetBundleName(), PROMO_DATA, SetPromoData);
			} 
			else
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// An error for the promo bundle marks the controller released so no further load steps
		/// run; an error for the dialog prefab from another bundle only removes the handler.
		/// </summary>
		private void AssetBundleLoadError(string bundle, string assetPath, string extraLog, bool shouldShowDialogue)
		{
			if (bundle == GetBundleName())
			{
				_loadPromoImageRoutine = null;
				_hasBeenReleased = true;

				EventManager.AssetBundleError -= new EventManager.AssetBundleErrorHandler(AssetBundleLoadError);
				Trace.TraceWarning("Couldn't load ASSET for {0} this is not a crashing error", bundle);
			} 
			else if (assetPath.ToLower().Contains("eventblockerdialog") && bundle != GetBundleName())
			{
				EventManager.AssetBundleError -= new EventManager.AssetBundleErrorHandler(AssetBundleLoadError);
				Trace.TraceWarning("Couldn't load ASSET {0} at PATH {1}", bundle, assetPath);
			}
		}

		#region BlockerParameters

		#region Action controllers

		/// <summary>
		/// GoToActionTarget already invokes and clears OnComplete, so the check below only fires if
		/// OnComplete was set again in between.
		/// </summary>
		public void ExecuteButtonAction()
		{
			GoToActionTarget(GetCallToActionID(), BlockerModel.CallToActionString);
			HomeView.SetStoreBlockerShown(true);

			if (_dialogView.OnComplete != null) 
			{
				_dialogView.OnComplete(true);
				_dialogView.OnComplete = null;
			}

			HandleTrackingEvent(TrackingEvent.CLICK);
		}

		/// <summary>
		/// Tracks CLOSE before releasing, while BlockerModel is still available for the promo id.
		/// </summary>
		public void ExecuteCloseAction()
		{
			HandleTrackingEvent(TrackingEvent.CLOSE);
			ReleaseView();
		}

		#endregion

		#region Tracking

		private void HandleTrackingEvent(TrackingEvent eventType)
		{
			CommonTrackingEvent trackingEvent = GetTrackingEvent(eventType);
			Dictionary<string, string> parameters = GetTrackingParameters(eventType);
			SendTrackingEvent(trackingEvent, parameters);
		}

		private CommonTrackingEvent GetTrackingEvent(TrackingEvent eventType)
		{
			// NONE (-1) is the only value rejected here; any other value indexes _trackingEvents.
			if (eventType > TrackingEvent.NONE)
			{
				return ConfigManager.Analytics.GetCommonTrackingEvent(_trackingEvents[(int)eventType]);
			}

			Trace.TraceError("EVENT TYPE DOESN'T EXIST, RETURNING NULL");
			return null;
		}

		private Dictionary<string, string> GetTrackingParameters(TrackingEvent eventType)
		{
			// "n" holds the lower-case event name, so CLICK gives "click"; "st3" holds the promo
			// id.
			var trackingDict = new Dictionary<string, string>()
			{
				{ "n", Enum.GetName(typeof(TrackingEvent), eventType).ToLowerInvariant() },
				{ "st3", BlockerModel.PromoID },
			};

			return trackingDict;
		}

		private void SendTrackingEvent(CommonTrackingEvent trackingEvent, Dictionary<string, string> parameters)
		{
			Analytics.LogEventWithParameters(trackingEvent, parameters);
			LeanplumEventId leanplumEvents = LeanplumEventId.None;

			// Each printed-promo event is mirrored to Leanplum with promo and group ids; other
			// event ids leave None and skip Leanplum.
			switch (trackingEvent.eventId)
			{
				case TrackingCommon.PRINTED_PROMO_CLICK:
				leanplumEvents = LeanplumEventId.PrintedPromoClick;
				break;
				
				case TrackingCommon.PRINTED_PROMO_CLOSE:
				leanplumEvents = LeanplumEventId.PrintedPromoClose;
				break;

				case TrackingCommon.PRINTED_PROMO_SHOW:
				leanplumEvents = LeanplumEventId.PrintedPromoShow;
				break;
			}

			if (leanplumEvents != LeanplumEventId.None)
			{
				Dictionary<string, object> leanplumParameters = new Dictionary<string, object>();
				leanplumParameters["promoId"] = BlockerModel.PromoID;
				leanplumParameters["groupId"] = BlockerModel.GroupID;
				LeanplumManager.Instance.Track(leanplumEvents, leanplumParameters);
			}
		}
		#endregion

		

		private void GoToActionTarget(EventCallToAction action, string CallToActionText)
		{
			bool actionSucceeded = true;

			// For Store, the cancel callback is cleared before closing, and OnCloseActions is
			// handed to DisplayStore instead.
			if (action != EventCallToAction.Store)
				_dialogView.OnClose(false);
			else {
				_dialogView.SetCancelCallback(null);
				_dialogView.OnClose(false);
			}
			
			switch (action)
			{
				case EventCallToAction.Game:
					// Both handlers unsubscribe themselves: OnSubViewLoaded captures the games
					// sub-view, then OnCardSlideInComplete pages it to _targetGameName.
					EventManager.SubViewLoaded += new EventManager.SubViewLoadedHandler(OnSubViewLoaded);
					EventManager.CardSlideInComplete += new EventManager.CardSlideInCompleteHandler(OnCardSlideInComplete);
					_targetGameName = CallToActionText;

					EventManager.OnTransitionToMenu("Games", false);
					break;
					
				case EventCallToAction.Rewards:
					EventManager.OnTransitionToMenu("Rewards", false);
					break;
					
				case EventCallToAction.Journey:
					// A journey name selects that journey and opens the strip if its bundle is
					// cached, otherwise a download dialog; a blank name logs a general click and
					// opens the Journey menu.
					if (CallToActionText != null && CallToActionText.Trim() != String.Empty)
					{
						if (MetaControllers.GetInstance().JourneyController.isActive())
						{
							MetaControllers.GetInstance().JourneyController.setCurrentJourney("_journeys/" + CallToActionText);
						}
						
						if (AssetBundleManager.IsBundleCached("strip"))
						{
							EventManager.OnTransitionToStrip();
						}
						else{
							var bundle = "main";
							var path = "Prefabs/Dialogs/Strip/DownloadJourneyDialog";
							Dialogs.ShowDialogInAssetBundle (bundle, path);
						}
					}
					else
					{
						var trackingEvent = ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.GENERAL_CLICK);
						var trackingDict = new Dictionary<string, string>()
						{
							{ "st1", "Journey"}
						};
						
						Analytics.LogEventWithParameters(trackingEvent, trackingDict);
						EventManager.OnTransitionToMenu("Journey", false);
					}
					break;
					
				case EventCallToAction.Store:
					actionSucceeded = true;
					MainView.DisplayStore(Views.GetTopViewName(), OnCloseActions, false);
					break;
					
				case EventCallToAction.Download:
					actionSucceeded = true;
                    var target = GetURL();
					Application.OpenURL (target);
					break;
					
				// Any other action counts as not succeeded, and that result is passed to
				// OnComplete below.
				default:
					actionSucceeded = false;
					break;
			}
			
			if (_dialogView.OnComplete != null)
			{
				_dialogView.OnComplete(actionSucceeded);
				_dialogView.OnComplete = null;
			}
		}

		private string GetURL()
		{
			// Fallback site address, kept when there is no model or the platform has no matching
			// case.
			string target = "http://www.dorvero.com";
			
			// _platform is set in the constructor: IOS on an iPhone, else ANDROID (no Amazon device is
			// told apart from other Android ones).
			switch (_platform)
			{
				case App_Platform.IOS:
					target = (BlockerModel != null ? BlockerModel.DownloadIOSUrl : target);
					break;
				
				case App_Platform.AMAZON:
					target = (BlockerModel != null ? BlockerModel.DownloadAmazonUrl : target);
					break;
				
				case App_Platform.ANDROID:
					target = (BlockerModel != null ? BlockerModel.DownloadAndroidUrl : target);
					break;
				
				case App_Platform.EDITOR:
				default:
					break;
			}

			return target;
		}
		
		#endregion
		
		private void OnCardSlideInComplete()
		{
			// Paging happens only when the loaded sub-view is a GamesViewBase; the handler removes
			// itself either way, so it runs once per subscription.
			if (null != _targetSubView && _targetSubView is GamesViewBase)
			{
				GamesViewBase gamesView = _targetSubView as GamesViewBase;
				gamesView.GoToPageByGameName(_targetGameName);
			}
			
			EventManager.CardSlideInComplete -= new EventManager.CardSlideInCompleteHandler(OnCardSlideInComplete);
		}
		
		private void OnSubViewLoaded(SubViewController subView)
		{
			_targetSubView = subView;
			EventManager.SubViewLoaded -= new EventManager.SubViewLoadedHandler(OnSubViewLoaded);
		}

		private void SetBlockerShown()
		{
			// The key joins promo and group ids, e.g. promo "p1" in group "g2" gives "p1_g2"; the
			// value is the local show time as a file-time string.
			var key = string.Format("{0}_{1}", BlockerModel.PromoID, BlockerModel.GroupID);
			var value = DateTime.Now.ToFileTime().ToString();
			
			_prefsAdapter.SetString(key, value);
			
			if (!_specifiedBlocker)
				_specifiedBlocker = false;
		}
		
		#region Action Helper Methods

		/// <summary>
		/// An id not in _callToActionList gives IndexOf -1, which is cast unchanged.
		/// </summary>
		public EventCallToAction GetCallToActionID()
		{
			return (EventCallToAction)_callToActionList.IndexOf(BlockerModel.CallToActionId);
		}
		#endregion

		/// <summary>
		/// Unlike the base, this leaves View and _dialogView set; the texture is destroyed after a
		/// one-second delay.
		/// </summary>
		public override void ReleaseView()
		{
			_hasBeenReleased = true;

			ReleaseCoroutines();
			UnityEngine.Object.Destroy(BlockerImage, 1.0f);
			_imageData = null;
		}

		private void ReleaseCoroutines()
		{
			if (_loadPromoImageRoutine != null)
			{
				_loadPromoImageRoutine = null;
			}

			if (_loadPromoObjectRoutine != null)
			{
				_loadPromoObjectRoutine = null;
			}
		}

		/// <summary>
		/// Reports a view while a load routine is still held, while the dialog animates, or while a
		/// dialog exists.
		/// </summary>
		public override bool HasView ()
		{
			if (_loadPromoImageRoutine != null || _loadPromoObjectRoutine != null)
				return true;
			
			if (_dialogView != null && _dialogView.isAnimating)
				return true;
			
			return _dialogView != null;
		}
	}
}
