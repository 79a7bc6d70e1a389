/*
 * Builds and runs the scrolling challenge map: it loads prefabs and a Tiled map from asset
 * bundles, turns the map into culled background tiles, challenge dots, connector lines, effects
 * and camera waypoints, and places the player's pin and friends' pins on the dots. PrepareView
 * loads everything in sequence and then builds the level. PlayOpeningAnimation either centres the
 * map on the current challenge or starts the zone-unlock flow, and then sets
 * openingAnimationIsDone, which friend-pin placement waits for. EventManager events drive
 * challenge activation, node pop-in, skips and dialogs. The uiDisabled and isDragging flags, both
 * set here, decide whether a tap opens a challenge dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models.Challenges;
using System;
using System.Text.RegularExpressions;
using DorveRo.Analytics;
using System.Diagnostics;
using DorveRo.Social;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// Sub-view for the strip map. It owns the lookup tables that map challenge names, zone groups and
/// connector groups to the scene objects built from the map file.
/// </summary>
public class StripSubView : SubViewController {

	// MARK: Properties

	public StripMovementController stripMovementController = null;
	/// <summary>
	/// Button that pans back to the current challenge; CheckJumpToMePinVisibility shows it only
	/// while the me pin is outside the visible bounds.
	/// </summary>
	protected GameObject jumpToMeButton = null;

	/// <summary>
	/// Height of the top header bar, in scaled pixels. The slider collider is shrunk by this amount
	/// and shifted down by half of it (72).
	/// </summary>
	private const float MAIN_MENU_HEADER_BAR_HEIGHT = 144.0f;
	/// <summary>
	/// Z value given to every connector polyline point; subclasses can override it to put paths on
	/// another depth.
	/// </summary>
	protected virtual float GetPathZOffset
	{
		get
		{
			return 0.0f;
		}
	}
	/// <summary>
	/// Set when the zone-unlock flow is running. While set, the opening animation skips centring on
	/// the active challenge, and MakeActiveChallengesVisible can keep one zone's dots hidden.
	/// </summary>
	protected bool isPreparingForZoneUnlock = false;

	protected MePinController mePinController = null;
	/// <summary>
	/// Challenge id of the node the me pin is on; MovePins uses it to bring back the friend pin it
	/// covered when the me pin leaves.
	/// </summary>
	protected int mePinChallengeNodeLocation = 0;
	protected GameObject mePin = null;
	protected GameObject helpButtonGO = null;
    protected GameObject leftRoundelGO = null;

	protected System.Action StartMusicCallback = null;

	/// <summary>
	/// Becomes true 0.5 s after the opening animation starts its music; AddFriendPins polls it
	/// before placing pins so that map offsets are final.
	/// </summary>
	protected bool openingAnimationIsDone = false;
	/// <summary>
	/// While true, ChallengeTapped ignores taps and OnBackButtonPressed returns true. Dialogs, menu
	/// transitions and node pop-in set it.
	/// </summary>
	protected bool uiDisabled = false;

	/// <summary>
	/// Set by Update once the pointer has moved more than 100 screen pixels since it was pressed,
	/// so a drag that ends on a dot does not open that dot's challenge.
	/// </summary>
	private bool isDragging = false;
	private Vector3 fingerDownPosition = Vector3.zero;

	/// <summary>
	/// Journey-specific map data. It stays null when no journey is active or its bundle has no
	/// data, and then the default strip assets are used.
	/// </summary>
	protected StripData sData = null;

	/// <summary>
	/// Map size in tiles, read from the map file's width and height properties.
	/// </summary>
	protected float mapWidth;
	protected float mapHeight;
	/// <summary>
	/// Size of one tile in pixels, read from the map file.
	/// </summary>
	protected float tileWidth;
	protected float tileHeight;
	/// <summary>
	/// Map size in pixels, equal to tile count times tile size on each axis; tile and object
	/// placement both use it.
	/// </summary>
	protected float mapWidthPixels;
	protected float mapHeightPixels;
	/// <summary>
	/// Parent of all built map content. SetMapAnchor moves it so the "c1" dot sits at the origin of
	/// the slider's UI transform.
	/// </summary>
	protected GameObject mapOffsetAnchor = null;

	/// <summary>
	/// Records of every background tile. Update shows or hides each one through tilePool, so tiles
	/// are not instantiated at build time.
	/// </summary>
	protected List<StripTile> stripTiles = new List<StripTile>();
	protected StripTilePool tilePool = new StripTilePool();
	/// <summary>
	/// Only its y component is read, in SetMapAnchor, as an extra shift on the lower panning bound.
	/// </summary>
	protected Vector3 offsetOffset = new Vector3(-1000f, 0f, 0f);
	protected float effectsZPosition = -250f;
	protected float mePinZPosition = -190f;
	/// <summary>
	/// Friend pin controllers keyed by challenge id; a node can hold several friends.
	/// </summary>
	private MultiMap<int, FriendPinController> friendPins = new MultiMap<int, FriendPinController>();
	/// <summary>
	/// Z step subtracted after each tile layer and each object group, so every later layer gets a
	/// lower z.
	/// </summary>
	private float LAYER_SPACING = 3f;

	/// <summary>
	/// Challenge dot objects keyed by their map object name, which must take the form "c" plus the
	/// numeric id for GetChallengeDotWithId and the tap handlers to find them.
	/// </summary>
	protected Dictionary<string, GameObject> challengeGameObjectLookup = new Dictionary<string, GameObject>();
	/// <summary>
	/// Challenge dots grouped by their map "group" property. The key must equal a zone number as a
	/// string, because zones are looked up with Zone.ToString().
	/// </summary>
	protected Dictionary<string, List<GameObject>> challengeGameObjectLookupByGroup = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Camera waypoints per zone group, kept in the order of each waypoint's "index" property.
	/// </summary>
	protected Dictionary<string, List<GameObject>> cameraWaypointsLookupByGroup = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Effect instances per zone group, filled as effect prefabs finish loading;
	/// MakeActiveEfxVisible turns them on.
	/// </summary>
	protected Dictionary<string, List<GameObject>> effectsLookupByGroup = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Connector objects keyed by polyline group; a later polyline with the same group replaces the
	/// earlier entry.
	/// </summary>
	protected Dictionary<string, GameObject> pathGameObjectLookup = new Dictionary<string, GameObject>();

	public StripSubView() : base() {}

	public override string GetSubviewName() 
	{
		return "Strip";
	}

	/// <summary>
	/// Adds the "main" and "strip" bundles to whatever the base view needs, since the prefabs below
	/// come from both.
	/// </summary>
	public override List<string> GetBundleDependencies()
	{
		List<string> deps = base.GetBundleDependencies();
		deps.AddRange (new List<string>() { "main", "strip" } );
		return deps;
	}

	// SubView Methods
	public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
	{
		// Headerbar, back button, main menu, chips, loyalty and level are shown; every other HUD
		// type falls through the switch and stays hidden.
		bool showItem = false;
		
		switch (type)
		{
		case MainViewHUDItem.Type.HEADERBAR: showItem = true; break;
		case MainViewHUDItem.Type.BACKBUTTON: showItem = true; break;
		case MainViewHUDItem.Type.MAINMENU: showItem = true; break;
			
		case MainViewHUDItem.Type.CHIPS: showItem = true; break;
		case MainViewHUDItem.Type.LOYALTY: showItem = true; break;
		case MainViewHUDItem.Type.LEVEL: showItem = true; break;
		}
		
		return showItem;
	}

	/// <summary>
	/// Prepares the view in a fixed order. It subscribes to events, turns on the strip cameras,
	/// loads the slider, me pin, dot effects and buttons one after another, loads the map data and
	/// prefabs, builds the level, and shows the dots of zones with progress. It then starts the
	/// friend request without waiting and runs the base preparation. OnViewDidDisappear undoes the
	/// camera and event setup.
	/// </summary>
	public IEnumerator Base_StripSubView_PrepareView()
	{
		EventManager.ChangeActiveChallenge += ActivateChallenge;
		EventManager.ShowFirstChallenge += ShowFirstChallengeAfterWelcome;
		EventManager.ShowActiveChallengeDialog += ShowActiveChallenge;
		EventManager.AnimateChallengeNodesIn += PopInChallengeNodesForZone;
		EventManager.ChallengeSkipped += HandleChallengeSkip;
		EventManager.PrepareNodesForZoneUnlock += PrepareForZoneUnlock;
		EventManager.ChangeActiveChallengeMultiChoice += OnChangeActiveChallengeMultiChoice;
		EventManager.TransitionToMenu += OnTranstionToMenuBegun;
		EventManager.DialogClosed += DialogClosed;
		EventManager.DialogOpened += DialogOpened;

		// Make sure the universal tap effect is off
		EffectsManager.GetInstance().SetTapEffectEnabled(false);

		// Get the data from the current strip state
		JourneyStateResponse stripState = PlayerProgressManager.GetInstance().currentStripState;

		// Both strip cameras must be on before the map is built, because dot buttons capture the
		// strip camera as their view camera.
		Camera stripCam = CameraManager.GetInstance().GetStripCamera();
		stripCam.gameObject.SetActive(true);
		Camera stripFxCam = CameraManager.GetInstance().GetStripEffectsCamera();
		stripFxCam.gameObject.SetActive(true);
		
		#region SpawnSlider
		// Spawn the slider
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Sprites/stripanchor", (prefab) =>
		           {  
		// Get ready to build the level out of the ui
		GameObject mapGo = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MIDDLE_CENTER);
		stripMovementController = mapGo.GetComponent<StripMovementController>();
		// Bounds are zeroed here; SetMapAnchor sets the real panning bounds once the map is built.
		stripMovementController.SetUIBounds(0,0,0,0);
		stripMovementController.parentViewController = this;

			Vector2 res = CameraUtils.GetScaledResolution();
			Transform collider = stripMovementController.SliderCollider.transform;
			// Moves the touch collider down 72 pixels, half of the 144-pixel header bar, so that
			// together with the shortened size below it covers only the area under the header.
			stripMovementController.SetColliderPosition(new Vector3(collider.localPosition.x, collider.localPosition.y - 72, collider.localPosition.z));
			stripMovementController.SetColliderSize(new Vector3(res.x, res.y - MAIN_MENU_HEADER_BAR_HEIGHT, collider.localScale.z));

		// The slider stays inactive until SetMapAnchor or the opening animation activates it, so
		// the map is not seen half-built.
		mapGo.SetActive(false);
		});
		#endregion SpawnSlider

		#region SpawnMePin
		// Spawn the me pin
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Sprites/mePin", (prefab) => {
			mePin = Instantiate(prefab, Vector3.zero, Quaternion.identity);
			mePin.SetActive(false);
		});
		
		// Runs after the awaited load, so mePin must have been created by the callback; if that
		// prefab does not load, this line throws.
		mePinController = mePin.GetComponent<MePinController>();
		mePinController.ButtonPressedCallback = MePinTapped;

		#endregion SpawnMePin

		#region DotPrefabs

		// The idle effect is added before the movement effect; ShowDotEffectsForChallengeId spawns
		// every prefab in this list on the selected dot.
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Effects/DotIdleEffect", (prefab) => {
			selectedChallengeEffectsPrefabs.Add(prefab);
			});

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Effects/DotMovementEffect", (prefab) => {
			selectedChallengeEffectsPrefabs.Add(prefab);
		});
		#endregion

		#region SpawnBackToMeB
		// spawn the back to me button
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Sprites/backToMeButton", (prefab) => {
			jumpToMeButton = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MIDDLE_RIGHT);
			
			// Offset from the middle-right anchor point: 125 pixels left and 125 up.
			jumpToMeButton.transform.localPosition = new Vector3(-125, 125, -1);
			
			ScalingButton sb = jumpToMeButton.GetComponent<ScalingButton>();
			if ( sb != null ) {
				sb.targetObject = this.gameObject;
				// ScalingButton sends this message name to this view's GameObject, which invokes
				// BackToMeTapped.
				sb.messageName = "BackToMeTapped";
			}
		});
		#endregion

		#region Help Button
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Tutorial/HelpButton", (prefab) => 
		{
			// hook up help button
			helpButtonGO = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.TOP_CENTER);
			// Positioned relative to the top-centre anchor first, then reparented to the dialog
			// anchor, with only z reset to 220 afterwards.
			helpButtonGO.transform.localPosition = new Vector3(-75, -215, -275);
            helpButtonGO.transform.parent = ViewManager.GetInstance ().GetDialogAnchor().transform;
            helpButtonGO.transform.localPosition = new Vector3 (helpButtonGO.transform.localPosition.x,  helpButtonGO.transform.localPosition.y, 220);

			ScalingButton sb = helpButtonGO.GetComponent<ScalingButton>();
			if ( sb != null ) {
				sb.targetObject = this.gameObject;
				sb.messageName = "HelpButtonTapped";
			}
			
			// Hidden until PlayOpeningAnimation turns it on.
			helpButtonGO.SetActive(false);	
		});
        #endregion Help Button

        #region LoadMap

		// Map XML comes from the current journey's bundle when a journey is active, and from the
		// default strip bundle otherwise. If it stays empty, no level is built.
		string tmxData = string.Empty;	
		if(MetaControllers.GetInstance().JourneyController.isActive () && MetaControllers.GetInstance ().JourneyController.getCurrentJourney () != string.Empty) {
			yield return AssetBundleManager.GetAssetFromBundle<StripData>(MetaControllers.GetInstance().JourneyController.getCurrentJourney(), "journeydata", delegate(StripData data){
					if(data != null)
					{
						// Keeping the journey data lets the tile, dot and roundel prefabs below,
						// and the roundel dialog, come from the journey.
						sData = data;
						tmxData = sData.tmxFile.text;
					}
					else
					{
						Trace.TraceError ("Journey data not found at: journeys/mystrip/journeydata");
					}
				}, true);
		} else {
			yield return AssetBundleManager.GetAssetFromBundle<TextAsset>("strip", "Tiled/Strip_main.xml", delegate(TextAsset ta) {
				tmxData = ta.text;
			});
		} 
		
		// Journey prefab first, default strip tile prefab if the journey has none.
		GameObject spritePrefab = null;
		if(sData != null)
		{
			spritePrefab = sData.tilePrefab;
		}

		if(spritePrefab == null) 
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Sprites/stripTile", delegate(GameObject prefab) {
				if ( prefab != null )
				{				
					spritePrefab = prefab;
				}
			});
		}
		
		GameObject dotPrefab = null;
		if(sData != null)
		{
			dotPrefab = sData.dotPrefab;
		}

		if(dotPrefab == null)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Sprites/dot", delegate(GameObject prefab) {
				dotPrefab = prefab;
			});
		}
		
		// The left roundel exists only when the journey data supplies one; the default strip has
		// none.
		GameObject roundelPrefab = null;
		if(sData != null)
		{
			roundelPrefab = sData.leftRoundel;
		}
		
		if(roundelPrefab != null)
		{
			// hook up the left roundel
			leftRoundelGO = InstantiateAndAnchorPrefab(roundelPrefab, NinePointAnchor.Location.BOTTOM_LEFT);
			leftRoundelGO.transform.localPosition = new Vector3(135, -365, -275);
			leftRoundelGO.transform.parent = ViewManager.GetInstance ().GetDialogAnchor().transform;
			// As with the help button, x and y come from the bottom-left anchor placement and z is
			// set after reparenting to the dialog anchor.
			leftRoundelGO.transform.localPosition = new Vector3(leftRoundelGO.transform.localPosition.x,  leftRoundelGO.transform.localPosition.y, -35);

			ScalingButton helpButton = leftRoundelGO.GetComponent<ScalingButton>();		
			if ( helpButton != null ) {
				helpButton.targetObject = this.gameObject;
				// LeftRoundelButtonTapped opens the journey's roundel dialog.
				helpButton.messageName = "LeftRoundelButtonTapped";
			}
			
			helpButtonGO.SetActive(false);			
		}
		
		if(!string.IsNullOrEmpty(tmxData))
		{
			yield return StartCoroutine(coLoadLevel(tmxData, spritePrefab, dotPrefab));
		}

		#endregion LoadMap

		// Dots can only be revealed here, after the level build has filled the lookup tables.
		MakeActiveChallengesVisible(stripState);

		// Started without yield, so the view finishes preparing while friends load; AddFriendPins
		// then waits for the opening animation.
		StartCoroutine(WaitForFriendsData());

		yield return StartCoroutine(Base_ViewController_PrepareView());

		// Lets queued popups show again once the strip is ready.
		EventManager.OnSuppressPopup(false);
	}

	public override IEnumerator PrepareView()
	{
		yield return StartCoroutine(Base_StripSubView_PrepareView());
	}

	/// <summary>
	/// Ends once the server answers with success or failure; both callbacks set isDone. An empty
	/// friend list creates no pins.
	/// </summary>
	IEnumerator WaitForFriendsData()
	{
		bool isDone = false;

		DotNetMobileServer.GetInstance().GetStripFriends(
			(IList<IStripFriend> stripFriends) => 
			{
				// FriendsDataReady is only called with a non-empty list.
				if (stripFriends.Count > 0)
				{
					FriendsDataReady(stripFriends);
				}
				
				isDone = true;
			},
			() => { isDone = true; }
		);

		while (!isDone)
		{
			yield return 0;
		}
	}

	void OnChangeActiveChallengeMultiChoice(int newChallengeId, string actionName) 
	{
		ActivateChallenge(newChallengeId, actionName);
	}
	
	void OnTranstionToMenuBegun(string menuViewName, bool shouldClearViewStack) {
		uiDisabled = true;
	}

	protected virtual void DialogOpened(Dialog d)
	{
		uiDisabled = true;
	}
	protected virtual void DialogClosed(Dialog d)
	{		
		uiDisabled = false;
	}

	/// <summary>
	/// Starts pin creation, then requests display names. The table is keyed by the id as a string,
	/// because the name response returns ids as strings under "id"; two friends with the same id
	/// would make Hashtable.Add throw.
	/// </summary>
	public void FriendsDataReady (IList<IStripFriend> stripFriends)
	{
		StartCoroutine(AddFriendPins(stripFriends));
		Hashtable friendTable = new Hashtable();
		List<long> ids = new List<long>();
		for(int i = stripFriends.Count - 1; i >= 0; i--)
		{
		    ids.Add(stripFriends[i].FacebookId);
		    friendTable.Add(stripFriends[i].FacebookId.ToString(), stripFriends[i]);
		}
		    
		List<string> fields = new List<string>();
		fields.Add("id");
		fields.Add("name");
		// Each returned entry must have "id" and "name" keys and an id that was requested, or the
		// cast lookup fails.
		Singleton<IFacebookManager, FacebookManager>.Instance.GetFacebookFriends(ids, fields,
		    (IList<Dictionary<string,string>> result)=>
		    {
		        foreach(Dictionary<string,string> item in result)
		        {
		            ((IStripFriend)friendTable[item["id"]]).FriendName = item["name"];
		        }
		    });
	}

	/// <summary>
	/// Creates one hidden, zero-scale pin per friend, waits for the opening animation plus 0.75 s,
	/// then parents each pin beside its challenge dot at the me pin's z. Pins on unknown nodes are
	/// removed and hidden. At each node only the friend with the most stars pops up, and never on
	/// the node the me pin holds.
	/// </summary>
	IEnumerator AddFriendPins (IList<IStripFriend> stripFriends)
	{
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/sprites/friendPin", delegate(GameObject prefab) {
			foreach(IStripFriend stripfriend in stripFriends) {
				GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
				FriendPinController cont = go.GetComponent<FriendPinController>();
				if (cont != null)
				{
					cont.Initialize(prefab, stripfriend, this);
					// Pins are grouped by challenge id so MovePins can hide or show the pins on a
					// node as the me pin arrives or leaves.
					friendPins.Add(stripfriend.ChallengeId, cont);				
					go.transform.localScale = Vector3.zero;
					go.SetActive(false);
				} else {
					Trace.TraceWarning("[StripSubView] - failed to find FriendPinController component on FriendPin Prefab, destroying object!");
					Destroy(go);
				}
				// add clickable behavior to friend pin
				ScalingButton sb = go.GetComponent<ScalingButton>();
				if ( sb != null ) {
					sb.targetObject = go.gameObject;
					sb.messageName = "FriendPinTapped";
				}
			}
		});
        //We have to wait for the opening animation to complete to ensure that map distances are set for proper positioning.
        while(!openingAnimationIsDone)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.75f);
		
		// Node keys are read after all pins are added; the invalid-node branch below removes from
		// friendPins while iterating over this separate key list.
		List<int> occupiedNodes = friendPins.GetKeyList();
		// Refreshed here so the me pin's node is known when deciding which friend pin to hide.
		mePinChallengeNodeLocation = PlayerProgressManager.GetInstance().currentChallengeId;
		foreach(int challengeNode in occupiedNodes) 
		{
			List<FriendPinController> friendsAtCurrentNode = friendPins.GetValueList(challengeNode);

			GameObject challengeDot = GetChallengeDotWithId("c" + challengeNode);
			#region DEAL_WITH_BAD_CHALLENGE_ID
			if(challengeDot == null) 
			{
				Trace.TraceWarning("[AddFriendPins] - Null Challenge dot returned - node Id: " + challengeNode + " - deactivating FriendPins at this invalid node!!!");

				// remove these friend controllers that are occupying a node that does not exist.
				FriendPinController[] friendsArray = friendsAtCurrentNode.ToArray();
				for(int i = 0; i < friendsArray.Length; i++) 
				{
					friendPins.Remove(challengeNode, friendsArray[i]);
					friendsArray[i].gameObject.SetActive(false);
				}
				continue;
			}
			#endregion DEAL_WITH_BAD_CHALLENGE_ID
			foreach(FriendPinController friend in friendsAtCurrentNode) 
			{
				// Sharing the dot's parent puts the pin in the same group space, so the dot's
				// local x and y can be used directly.
				friend.gameObject.transform.parent = challengeDot.transform.parent;
				friend.gameObject.transform.localPosition = new Vector3(challengeDot.transform.localPosition.x,
				                                                        challengeDot.transform.localPosition.y,
				                                                        mePinZPosition);
			}

			FriendPinController friendWithMostStars = DetermineFriendPinToShow(friendsAtCurrentNode);
			if(friendWithMostStars != null && challengeNode != mePinChallengeNodeLocation) 
			{
				// Pops up to the prefab's own x scale, since the instance was shrunk to zero when
				// created.
				friendWithMostStars.PopupFriendPin(friendWithMostStars.Prefab.transform.localScale.x);
			}

		}
	}

	/// <summary>
	/// Returns null for an empty list; otherwise the first friend with the highest StarsCompleted.
	/// The strict comparison keeps the earlier one on ties, so stars 3, 5, 5 select the second
	/// friend.
	/// </summary>
	FriendPinController DetermineFriendPinToShow(List<FriendPinController> friends) 
	{
		FriendPinController friendToDisplay = null;

		if (friends.Count == 0)
		{
			return null;
		}

		friendToDisplay = friends.ToArray()[0];
		foreach (FriendPinController friend in friends)
		{
			if( friend.stripFriend.StarsCompleted > friendToDisplay.stripFriend.StarsCompleted ) 
			{
				friendToDisplay = friend;
			}
		}
		return friendToDisplay;
	}

	/// <summary>
	/// Decides between the zone-unlock intro and a normal open. A normal open centres the map on
	/// the active challenge's dot and moves the me pin there; an intro puts the camera on zone 1's
	/// first waypoint and hides the me pin. Both then start the music, show the help button, set
	/// openingAnimationIsDone after 0.5 s, run the base animation and unlock the view.
	/// </summary>
	public override IEnumerator PlayOpeningAnimation()
	{
		string activeChallengeId = "c" + PlayerProgressManager.GetInstance().currentChallengeId;
		
		JourneyController journeyController = MetaControllers.GetInstance().JourneyController;

		if (journeyController.isActive())
		{
			// Per-journey preference "seen" + journey key; the node pop-in coroutines set it to 1
			// once a journey's first challenge has been introduced.
			string playerJourneyKey = "seen" + journeyController.getCurrentJourney();
			string currentJourney = journeyController.getCurrentJourneyName();
			int[] percents = journeyController.getChallengeCompletePercent(currentJourney);
			bool hasProgress = false;
			bool hasSeenFirstJourney = PlayerPrefs.HasKey("seen_first_journey");
			// Read before anything below writes it, so on the first run it is 0 even though the
			// next block may set it to 1.
			int journeyProgress = PlayerPrefs.HasKey(playerJourneyKey) ? PlayerPrefs.GetInt(playerJourneyKey) : 0;

			// Any challenge with a percentage above zero counts as progress in the current
			// journey.
			for (int index = 0; index < percents.Length; index++)
			{
				if (percents[index] > 0)
				{
					hasProgress = true;
				}
			}

			// The one-time global flag: the first run with progress starts the zone 1 unlock here,
			// and a first run without progress starts it in the next check instead. The two
			// conditions on hasProgress keep it from starting twice.
			if (!hasSeenFirstJourney)
			{
				string firstJourneyKey = "seen_first_journey";
				int trueValue = 1;

				PlayerPrefs.SetInt(playerJourneyKey, trueValue);
				PlayerPrefs.SetInt(firstJourneyKey, trueValue);

				string message = string.Format("Setting {0} for having seen first journey", Convert.ToBoolean(trueValue));
				Trace.TraceInformation(message);

				if (hasProgress)
				{
					isPreparingForZoneUnlock = true;
					StripEventHandler.GetInstance().ShowZoneUnlock(1);
					Trace.TraceInformation("Setting up zone unlocked dialog");
				}
			}

			// A journey with no progress whose stored key is 0 or 1 always gets the zone 1 unlock
			// intro, not only on the first run.
			if (journeyProgress <= 1 && !hasProgress)
			{
				isPreparingForZoneUnlock = true;

				StripEventHandler.GetInstance().ShowZoneUnlock(1);
				Trace.TraceInformation("Setting up zone unlocked dialog");
			}
			else
			{
				string message = string.Format("Seen First Journey ? {0} Has Progress ? {1}", hasSeenFirstJourney, hasProgress);
				Trace.TraceInformation(message);
			}
		}

		if (!isPreparingForZoneUnlock)
		{
			GameObject challengeDot = GetChallengeDotWithId(activeChallengeId);
			if (challengeDot != null)
			{
				// The anchor offset is added to the dot's local position to give the dot's place
				// in the UI transform; negating that moves the map so the dot lands at the centre.
				// Example: anchor at (-100, 50) and dot at (400, 0) give target (-300, -50).
				Vector3 targetPos = -mapOffsetAnchor.transform.localPosition - challengeDot.transform.localPosition;
				stripMovementController.SetUIPos(new Vector3(targetPos.x, targetPos.y, 0));
				yield return StartCoroutine(MovePins(PlayerProgressManager.GetInstance().currentChallengeId));
			}
			else 
			{
				Trace.TraceWarning("THERE WAS AN ERROR LOCATING ACTIVE CHALLENGE ID [" + activeChallengeId + "]");
			}
			// Activates the slider, which may still be inactive if SetMapAnchor never ran.
			stripMovementController.transform.gameObject.SetActive(true);
		}
		else
		{
			PositionCameraToFirstWaypointForZone(1);
			mePin.SetActive(false);
		}
		
		// Start the music
		SoundManager.GetInstance().PlaySoundEffect("strip", SoundList.SFX_strip_music, .5f, 0f, false, true, null, StartMusicCallback);
		
		// Turn on the help button
		if ( helpButtonGO != null ) {
			helpButtonGO.SetActive(true);
		}

		yield return new WaitForSeconds(0.5f);

		// Releases AddFriendPins, which is polling this flag.
		openingAnimationIsDone = true;

		// Let the universal animationqueue know we're done
		if(this != null)
		{
			yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
		}
		EventManager.OnUnlockView();
	}

	// Called when view is fully covered and is hiding
	public override void OnViewDidDisappear()
	{
		// Make sure that the strip camera is off
		Camera stripCam = CameraManager.GetInstance().GetStripCamera();
		// Turns off the cameras that PrepareView turned on, so the strip stops rendering under the
		// next view.
		stripCam.gameObject.SetActive(false);
		Camera stripFxCam = CameraManager.GetInstance().GetStripEffectsCamera();
		stripFxCam.gameObject.SetActive(false);

		// Remove event handlers
		EventManager.ChangeActiveChallenge -= ActivateChallenge;
		EventManager.ShowFirstChallenge -= ShowFirstChallengeAfterWelcome;
		EventManager.ShowActiveChallengeDialog -= ShowActiveChallenge;
		EventManager.AnimateChallengeNodesIn -= PopInChallengeNodesForZone;
		EventManager.ChallengeSkipped -= HandleChallengeSkip;
		EventManager.PrepareNodesForZoneUnlock -= PrepareForZoneUnlock;
		EventManager.ChangeActiveChallengeMultiChoice -= OnChangeActiveChallengeMultiChoice;
		EventManager.TransitionToMenu -= OnTranstionToMenuBegun;
		// The unlock flow's steps still queued (priority 700) raise events only this view handled, and
		// none advances the queue: drop them, as StripEventHandler.OnCloseButton does.
		GlobalEventManager.GetInstance().DequePriority(GlobalEventManager.GLOBAL_PRIORITY_STRIP_INTRODUCTION);

		// Both buttons were reparented to the dialog anchor, outside this view's hierarchy, so
		// they are destroyed explicitly.
		DestroyObject(helpButtonGO);
        DestroyObject(leftRoundelGO);

        StopCoroutine("AddFriendPins");

		// Restores the universal tap effect that PrepareView turned off.
		EffectsManager.GetInstance().SetTapEffectEnabled(true);
	}

	public override IEnumerator PlayClosingAnimation()
	{
		// Turn off the help button
		if ( helpButtonGO != null ) {
			helpButtonGO.SetActive(false);
		}
				
		yield return null;
	}


    /// <summary>
    /// Replaces any open dialog with the strip challenge dialog for the numeric id. Its OK and
    /// cancel handlers dismiss it and call ToggleButtons(true), which undoes the
    /// ToggleButtons(false) done by ChallengeTapped. The select sound is played outside the load
    /// callback.
    /// </summary>
    public virtual void ShowChallengeDialog(int challengeId, Action<Dialog> callback)
    {

        DialogManager dm = DialogManager.GetInstance();
        dm.DismissDialog();

		dm.ShowDialogInAssetBundle("main", "prefabs/Dialogs/Challenges/StripChallengeDialogContainer", delegate(Dialog d)
 		                           {
		StripChallengeDialogController c = (StripChallengeDialogController)d;

		c.ShowChallengeDialogWithChallengeId (challengeId, false, callback);
		// The strip stays running behind this dialog.
		c.shouldPauseGame = false;
		
		c.SetOkCallback(diag =>
		                {
			DialogManager.GetInstance ().DismissDialog ();
			ToggleButtons(true);
		});

		c.SetCancelCallback(diag =>
		                    {
			DialogManager.GetInstance ().DismissDialog ();			
			ToggleButtons(true);
		});

		c.SetOkCallback(diag =>
		                {
			DialogManager.GetInstance ().DismissDialog ();
			ToggleButtons(true);
		});
		});

		SoundManager.GetInstance().PlaySoundEffect("strip", SoundList.SFX_strip_dot_select, .5f, 0f, false, true, null, null);
	}

	void OnChallengeDialogPlayGameButtonPressed(BaseButton buttton) {

	}

	void OnChallengeDialogSkipChallengeButtonPressed(BaseButton button) 
	{
		// Tags the store view source before logging, so a store visit that follows is attributed
		// to the skip.
		AnalyticsConfig.LastStoreViewSource = "Challenge_Skip";
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.AUTO_CHALLENGE_SKIP), new Dictionary<string, string>() 
		{ 
			{ "st1", MetaControllers.GetInstance().JourneyController.getCurrentJourney() },
			{ "st2", ViewManager.GetInstance().GetTopViewName() }, 
			{ "v", PlayerProgressManager.GetInstance().currentChallengeId.ToString() }
		});
	}
	
	/// <summary>
	/// Runs the begin hook, the build and the complete hook in that order; subclasses override the
	/// hooks or the internal build.
	/// </summary>
	IEnumerator coLoadLevel(string tmxData, GameObject spritePrefab, GameObject dotPrefab) 
	{
		LoadLevelBeginInternal();

		yield return StartCoroutine(coLoadLevelInternal(tmxData, spritePrefab, dotPrefab));
		
		LoadLevelCompleteInternal();
	}

	/// <summary>
	/// Parses the map, creates the anchor under the slider's UI transform, registers width limits
	/// and the pool prefab, builds all layers and objects, then anchors the map on the first dot. A
	/// missing or non-numeric size property makes float.Parse throw.
	/// </summary>
	protected IEnumerator Base_StripSubView_coLoadLevelInternal(string tmxData, GameObject spritePrefab, GameObject dotPrefab)
	{
		// build the map
		TMXObject currentTMXObject = new TMXObject(tmxData);

		mapWidth = float.Parse(currentTMXObject.properties["width"] as string);
		mapHeight = float.Parse(currentTMXObject.properties["height"] as string);
		tileWidth = float.Parse(currentTMXObject.properties["tilewidth"] as string);
		tileHeight = float.Parse(currentTMXObject.properties["tileheight"] as string);
		
		mapWidthPixels = mapWidth * tileWidth;
		mapHeightPixels = mapHeight * tileHeight;
		
		mapOffsetAnchor = new GameObject("MapOffsetAnchor");
		mapOffsetAnchor.transform.parent = stripMovementController.GetUITransform();
		
		// A quarter of the map's pixel width. Example: 40 tiles of 128 px give 5120 px and a
		// constraint of 1280, registered with a -2000 pad.
		float constrainWidth = ((mapWidth * tileWidth) / 4);
		float constrainPad = -2000;
		stripMovementController.RegisterMapWidthConstraint(constrainWidth, constrainPad);
		stripMovementController.RegisterMapTransform(mapOffsetAnchor.transform);
		
		tilePool.tilePrefab = spritePrefab;						
		// The pool creates visible tile objects on demand in Update; this sets its capacity before
		// the build.
		tilePool.poolSize = 300;
		
		yield return StartCoroutine((BuildTMXOntoTransform(currentTMXObject, mapOffsetAnchor.transform, spritePrefab, dotPrefab)));
		
		// Must follow the build, because it reads the "c1" dot from the lookup.
		SetMapAnchor();
	}

	protected virtual IEnumerator coLoadLevelInternal(string tmxData, GameObject spritePrefab, GameObject dotPrefab)
	{
		yield return StartCoroutine(Base_StripSubView_coLoadLevelInternal(tmxData, spritePrefab, dotPrefab));
	}

	/// <summary>
	/// Builds with no extra offset.
	/// </summary>
	public IEnumerator BuildTMXOntoTransform(TMXObject currentTMXObject, Transform anchor, GameObject spritePrefab, GameObject dotPrefab)
	{
		return  BuildTMXOntoTransform(currentTMXObject, anchor, spritePrefab, dotPrefab, Vector3.zero);
	}

	/// <summary>
	/// Turns each tile layer into StripTile records in isometric space and each object group into
	/// dots, connectors, effects or waypoints under the anchor. One counter spans tiles and objects
	/// and yields a frame whenever it is a multiple of 1000: at 0, 1000, 2000 and so on, so the
	/// very first item also yields.
	/// </summary>
	public IEnumerator BuildTMXOntoTransform(TMXObject currentTMXObject, Transform anchor, GameObject spritePrefab, GameObject dotPrefab, Vector3 offset)
	{

		int counter = 0;
		int prefabsPerFrame = 1000;

		float zPosition = 0.0f;
		float zPositionTopOffset = -50.0f;
		
		// BUILD THE LEVEL
		foreach(TMXLayer layer in currentTMXObject.layers)
		{
			string layerName = layer.properties["name"] as string;
			
			GameObject layerGO = new GameObject(layerName);
			
			layerGO.transform.parent = anchor;
			
			// Layer names ending in "top", in any case, sit 50 units lower in z so they cover the
			// other layers.
			if (layerName.ToLower().EndsWith("top"))
			{
				layerGO.transform.localPosition = Vector3.zero + new Vector3(0,0,zPositionTopOffset);
			}
			else
			{				
				layerGO.transform.localPosition = Vector3.zero;
			}
			
			foreach(TMXLayerTile tile in layer.tiles)
			{
				// Tiles whose tileset has no "name" property are skipped and do not advance the
				// batching counter.
				string spriteName = tile.tileSet.properties["name"] as string;

				if(spriteName != null)
				{

					float offsetX = 0;
					float offsetY = 0;
					// Tileset offsets must be whole numbers, because Convert.ToInt32 throws on
					// text such as "2.5"; a missing axis counts as 0.
					if (tile.tileSet.offset != null)
					{
						string offsetXStr = tile.tileSet.offset["x"] as string;
						offsetX = (offsetXStr != null)?Convert.ToInt32(offsetXStr):0;

						string offsetYStr = tile.tileSet.offset["y"] as string;
						offsetY = (offsetYStr != null)?Convert.ToInt32(offsetYStr):0;
					}

					// Isometric projection: x grows with the sum of the tile coordinates and y
					// falls with their difference. Example: tile (2,1) with 128x64 tiles gives
					// xpos (1+2)*64 = 192 and ypos (2-1)*-32 = -32, before the offsets.
					float xpos = ((tile.position.y + tile.position.x) * tileWidth / 2) + offsetX;
					float ypos =  ((tile.position.x - tile.position.y) * tileHeight / -2) - offsetY;
					// Normalised vertical position added to z so tiles are ordered by height
					// inside a layer. It runs from 0 to 1 as ypos goes from -mapHeightPixels/2 to
					// +mapHeightPixels/2; with ypos -32 and a 640 px map, (288)/640 = 0.45.
					float fudge = (ypos+(mapHeightPixels/2))/mapHeightPixels;
					
					StripTile stripTile = new StripTile();
					stripTile.tilePosition = offset + new Vector3(xpos, ypos, zPosition + fudge);
					stripTile.parent = layerGO.transform;
					stripTile.spriteId = spriteName;
					// Inserted at the front, so the list holds tiles in reverse build order and
					// Update visits the last-built tiles first.
					stripTiles.Insert(0, stripTile);
					
					if(counter % prefabsPerFrame == 0)
					{
						// This causes the stack to fall down and then load the next batch
						yield return null;
					}
					counter++;
				}
				
				
			}
			
			zPosition -= LAYER_SPACING;
		}
		
		// BUILD THE POINTS OF INTEREST
		foreach(TMXObjectGroup objectGroup in currentTMXObject.objectGroups)
		{
			// Group names are matched case-insensitively below: "effects" and "camerawaypoints"
			// have special handling.
			string groupName = objectGroup.properties["name"] as string;

			GameObject groupGO = new GameObject(groupName);
			
			groupGO.transform.parent = anchor;
			groupGO.transform.localPosition = Vector3.zero;
			
			int lineIndex = 0;
			
			foreach (TMXObjectGroupObject tmxObj in objectGroup.tmxObjects)
			{
				string objectName = tmxObj.properties["name"] as string;
				string objectType = tmxObj.properties["type"] as string;
				float x = float.Parse(tmxObj.properties["x"] as string);
				float y = float.Parse(tmxObj.properties["y"] as string);
				
				float calculatedx = 0; 
				float calculatedy = 0;
				// Tiled object coordinates are turned into the same isometric space as the tiles.
				// Objects with a width are centred by half of it; others are shifted by the full
				// map width instead. Example: x 100, y 40, width 64, 10 rows of 128 px tiles give
				// 32 + 60 + 640 = 732.
				if(tmxObj.properties.ContainsKey("width")) 
				{
					float width = float.Parse(tmxObj.properties["width"] as string);
					calculatedx = width/2 + (x - y) + mapHeight * (tileWidth / 2); 
					calculatedy = (mapHeightPixels - (x + y)) / 2;
				}
				else
				{
					calculatedx = x - y + mapWidthPixels + mapHeight * (tileWidth / 2); 
					calculatedy = (mapHeightPixels - (x + y)) / 2;
				} 
				
				// Checked first, so a "challenge" object is built as a dot whatever group or shape
				// it has.
				if(objectType != null && objectType.ToLower() == "challenge")
				{
					// build the challenge
					string dotGroup = tmxObj.properties["group"] as string;
					
					// Every challenge needs a "group" property; the zone-based reveal methods use
					// it as the key.
					if(!challengeGameObjectLookupByGroup.ContainsKey(dotGroup)) {
						challengeGameObjectLookupByGroup[dotGroup] = new List<GameObject>();
					}
					// Spawn the dot
					GameObject spriteGO = Instantiate(dotPrefab, Vector3.zero, Quaternion.identity);

					// Named from the type and name, e.g. "challenge-c5", while the lookup below
					// uses just the map name, e.g. "c5".
					spriteGO.name = objectType + "-" + objectName;
					spriteGO.transform.parent = groupGO.transform;
					
					tk2dSprite sprite = spriteGO.GetComponent<tk2dSprite>();
					if(sprite != null) {
						if ( tmxObj.properties.ContainsKey("color") ) {
							string color = tmxObj.properties["color"] as string;
							// A "color" property selects the sprite "Dot_" plus the colour;
							// without one the plain "Dot" sprite is used.
							sprite.spriteId = sprite.GetSpriteIdByName("Dot_" + color);
						} else {								
							sprite.spriteId = sprite.GetSpriteIdByName("Dot");
						}
					} else {
						Trace.TraceWarning("Unable to locate tk2dSprite reference on strip default prefab!");
					}
					// add clickable behavior to the dot
					ScalingButton button = spriteGO.GetComponent<ScalingButton>();
					if ( button != null ) {
						// The dot is hit-tested through the strip camera. The tap sends its map
						// name to ChallengeTapped, which parses the numeric id from it.
						button.viewCamera = CameraManager.GetInstance().GetStripCamera();
						button.targetObject = this.gameObject;
						button.messageName = "ChallengeTapped";
						button.messageString = objectName;
					}
					ChallengeDotController cont = spriteGO.GetComponent<ChallengeDotController>();
					if(cont != null) {
						// New dots start masked and inactive; MakeActiveChallengesVisible and the
						// pop-in coroutines activate them by zone.
						cont.SetMasked(true);
					}
					spriteGO.transform.localPosition = offset + new Vector3(calculatedx, calculatedy, zPosition);
					challengeGameObjectLookup[objectName] = spriteGO;						
					challengeGameObjectLookupByGroup[dotGroup].Add(spriteGO);
					
					spriteGO.SetActive(false);											
				}
				else if(tmxObj.isPolyline)
				{
					// Build a Connector
					string lineGroup = tmxObj.properties["group"] as string;
					string pointsString = tmxObj.polylineProperties["points"] as string;
					// Points are space-separated "x,y" integer pairs relative to the polyline's
					// origin; a non-integer value makes int.Parse throw.
					string[] ptStrings = pointsString.Split (' ');
					
					List<Vector3> linePoints = new List<Vector3>();
					for (int i = 0; i < ptStrings.Length; i++)
					{
						string[] coords = ptStrings[i].Split(',');
						int coordX = int.Parse(coords[0]);
						int coordY = int.Parse(coords[1]);							
						// Same isometric mapping as the other objects, centred on half the map
						// width. Example: point "10,4" gives x = mapWidthPixels/2 + 6 and y =
						// (mapHeightPixels - 14)/2.
						Vector3 newPt = new Vector3(mapWidthPixels / 2 + (coordX - coordY), (mapHeightPixels - (coordX + coordY)) / 2, GetPathZOffset);
						linePoints.Add(newPt);														
					}
																	
					GameObject connectorGO = new GameObject("connector-" + lineGroup);
					connectorGO.transform.parent = groupGO.transform;

					// The connector's own origin follows the object position, shifted back by half
					// the map width and forward by half a tile in x and one tile height in y.
					calculatedx = x - y + mapHeight * (tileWidth / 2) - mapWidthPixels / 2 + tileWidth / 2 ; 
					calculatedy = ((mapHeightPixels - (x + y)) / 2) - mapHeightPixels / 2 + tileHeight;

				
					connectorGO.transform.localPosition = new Vector3(calculatedx, calculatedy, zPosition);
											
					ChallengeConnector connector = connectorGO.AddComponent<ChallengeConnector>();
					// A line is only drawn when it has a colour whose material can be found;
					// otherwise the connector object stays empty but is still registered.
					if (tmxObj.properties.ContainsKey("color"))
					{
						string color = tmxObj.properties["color"] as string;

						Material Mat = null;
						// The strip bundle is tried first. The journey bundle is only asked when a
						// journey is active and the strip bundle had no match.
						yield return AssetBundleManager.GetAssetFromBundle<Material>("strip", "Materials/Lines/strip_" + color.ToLower(), delegate(Material mat) {
							if(mat != null) {
								Mat = mat;
							}
							}, false, false, false, false);

						// Check for configured journey asset
						if(MetaControllers.GetInstance().JourneyController.isActive() && Mat == null)
						{
							yield return AssetBundleManager.GetAssetFromBundle<Material>(MetaControllers.GetInstance().JourneyController.getCurrentJourney(), "Materials/Lines/strip_" + color.ToLower(), delegate(Material mat) {
								if(mat != null) {
									Mat = mat;
								}
							});
						}

						if (Mat != null)
						{
							connector.BuildConnector(linePoints, Mat);
						}
					}

					pathGameObjectLookup[lineGroup] = connectorGO;
					
					lineIndex++;
					
				} else if(groupName.ToLower () == "effects") {
					// Objects in the effects group spawn their prefab at the effects depth, -250;
					// effects without a path are skipped.
					string effectName = tmxObj.properties["effectpath"] as string;
					string groupId = tmxObj.properties ["group"] as string;

					if(effectName !=null && effectName.Length > 0) {
						Vector3 localPos = offset + new Vector3(calculatedx, calculatedy, effectsZPosition);

						BuildEffectWithNameOnPosition(effectName, groupId, localPos, groupGO);
					}
				} else if(groupName.ToLower() == "camerawaypoints") {
					string groupId = tmxObj.properties["group"] as string;
					// Waypoints are placed by "index" with List.Insert, which throws when an index
					// is larger than the current count, so each zone's indices must arrive so that
					// none skips ahead.
					int index = Convert.ToInt32(tmxObj.properties ["index"] as string);

					if (groupId != null) 
					{
						if (!cameraWaypointsLookupByGroup.ContainsKey(groupId))
						{
							cameraWaypointsLookupByGroup[groupId] = new List<GameObject>();
						}

						GameObject wp = new GameObject();
						wp.name = "CameraWaypoint";
						wp.transform.parent = groupGO.transform;
						Vector3 localPos = offset + new Vector3(calculatedx, calculatedy, effectsZPosition);
						wp.transform.localPosition = localPos;
						cameraWaypointsLookupByGroup[groupId].Insert(index, wp);
					}
				
				}
				else if(tmxObj.isElipse)
				{
					// This is a stop/waypoint node
				}
				if(counter % prefabsPerFrame == 0)
				{
					// This causes the stack to fall down and then load the next batch
					yield return null;
				}
				counter++;
			}
			zPosition -= LAYER_SPACING;
		}
	}

	/// <summary>
	/// Loads the effect prefab from the journey bundle when a journey is active, otherwise from the
	/// strip bundle, and places it under the group at the given position. Effects with a group
	/// start inactive. After each load MakeActiveEfxVisible runs again, so an effect that arrives
	/// late still shows if its zone has progress.
	/// </summary>
	protected virtual void BuildEffectWithNameOnPosition(string effectName, string groupId, Vector3 position, GameObject parent) {
		if (MetaControllers.GetInstance().JourneyController.isActive())
		{
			AssetBundleManager.GetAssetFromBundle<GameObject>(MetaControllers.GetInstance().JourneyController.getCurrentJourney(), "Prefabs/Effects/" + effectName, delegate(GameObject efxprefab)
	           {
				// Only the journey branch checks for a missing prefab; in that case nothing is
				// spawned.
				if(efxprefab != null) {
			GameObject efxGO = Instantiate(efxprefab, Vector3.zero, efxprefab.transform.rotation);
			efxGO.name = efxprefab.name;
			
			efxGO.transform.parent = parent.transform;
			efxGO.transform.localPosition = position;
			
			if(groupId != null) {
				if(!effectsLookupByGroup.ContainsKey(groupId) || effectsLookupByGroup[groupId] == null) {
					effectsLookupByGroup[groupId] = new List<GameObject>();
				}
				effectsLookupByGroup[groupId].Add(efxGO);
				
				efxGO.SetActive(false);
			}
			MakeActiveEfxVisible(PlayerProgressManager.GetInstance().currentStripState);
				}});
		}
		else
		{
		AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Effects/" + effectName, delegate(GameObject efxprefab)
		                                                 {
		GameObject efxGO = Instantiate(efxprefab, Vector3.zero, efxprefab.transform.rotation);
		efxGO.name = efxprefab.name;
		
		efxGO.transform.parent = parent.transform;
		efxGO.transform.localPosition = position;
		
		if(groupId != null) {
			if(!effectsLookupByGroup.ContainsKey(groupId) || effectsLookupByGroup[groupId] == null) {
				effectsLookupByGroup[groupId] = new List<GameObject>();
			}
			effectsLookupByGroup[groupId].Add(efxGO);
			
			efxGO.SetActive(false);
		}
		MakeActiveEfxVisible(PlayerProgressManager.GetInstance().currentStripState);
		});
		}
	}

	/// <summary>
	/// Collects the zones of every challenge with a positive id, using a dictionary as a set, then
	/// turns on each effect registered under those zone keys. Zones with no effects are ignored,
	/// and effects are never turned off here.
	/// </summary>
	public void MakeActiveEfxVisible(JourneyStateResponse stripState)
	{
		// the zonses with progress should be visible
		Dictionary<string,bool> visibleZoneIds = new Dictionary<string,bool>();

		foreach(ChallengeProgress cps in stripState.Challenges) 
		{
			if(cps.ChallengeId > 0) 
			{
				visibleZoneIds[cps.Zone.ToString()] = true;
			}
		}
		
		// enable the challenge dots by zone Id
		foreach(KeyValuePair<string,bool> pair in visibleZoneIds)
		{
			if(effectsLookupByGroup.ContainsKey(pair.Key))
			{
				List<GameObject> dots = effectsLookupByGroup[pair.Key];
				foreach(GameObject dot in dots)
				{
					dot.SetActive(true);
				}
			}		
		}
	}
	
	/// <summary>
	/// Activates each challenge's dot and sets its stars, then activates every dot in the zones
	/// that have progress, reapplying the locked look. While a zone unlock is being prepared, the
	/// dots of the named zone are hidden again so the pop-in can reveal them.
	/// </summary>
	public void MakeActiveChallengesVisible(JourneyStateResponse stripState, string dontIncludeZone = null)
	{
		// the zonses with progress should be visible
		Dictionary<string,bool> visibleZoneIds = new Dictionary<string,bool>();
		foreach(ChallengeProgress cps in stripState.Challenges) 
		{
			if(cps.ChallengeId > 0) 
			{
				// A challenge with no dot in the lookup makes the indexer throw; the catch logs it
				// and moves on to the next challenge.
				try 
				{
					visibleZoneIds[cps.Zone.ToString()] =  true;
					
					GameObject dot = challengeGameObjectLookup["c" + cps.ChallengeId];
					dot.SetActive(true);
					ChallengeDotController cont = dot.GetComponent<ChallengeDotController>();
					if(cont != null) 
					{
						cont.SetStarCount(cps.CompletedStars);
					}
				}
				catch (Exception e)
				{
					Trace.TraceError("An Exeption occurred in StripSubView\n{0}", e);
				}
			}
		}
		
		// enable the challenge dots by zone Id
		foreach(KeyValuePair<string,bool> pair in visibleZoneIds)
		{
			if(challengeGameObjectLookupByGroup.ContainsKey(pair.Key))
			{
				List<GameObject> dots = challengeGameObjectLookupByGroup[pair.Key];
				foreach(GameObject dot in dots)
				{
					ChallengeDotController cont = dot.GetComponent<ChallengeDotController>();
					if(cont != null) 
					{
						dot.gameObject.SetActive(true);

						if(cont.isLocked) 
						{
							cont.SetLocked();
						}
						// This runs after the dot was activated, so a dot in the named zone ends
						// up inactive.
						if (isPreparingForZoneUnlock && dontIncludeZone != null && dontIncludeZone ==  pair.Key)
						{
							dot.gameObject.SetActive(false);
						}
					}
				}
			}		
		}
	}
	
	/// <summary>
	/// Shifts the map so the "c1" dot is at the slider origin, then sets the panning bounds from
	/// the map size. Example: 10 rows of 128x64 tiles give 640 and 320, and with c1 at (200, 100)
	/// the bounds are (0, -320, 1940, 1720). A map without a "c1" challenge makes the lookup throw.
	/// </summary>
	protected virtual void SetMapAnchor()
	{
		GameObject firstDot = challengeGameObjectLookup["c1"];
		mapOffsetAnchor.transform.localPosition = -firstDot.transform.localPosition;
		
		// Panning Constraints
		float mapWidthP = mapHeight * tileWidth/2;
		float mapHeightP = mapHeight * tileHeight/2;
		
		stripMovementController.SetUIBounds(0, -mapHeightP - offsetOffset.y, 
		                                    mapWidthP - firstDot.transform.localPosition.x + 1500, mapHeightP - firstDot.transform.localPosition.y + 1500);
		
		
		stripMovementController.transform.gameObject.SetActive(true);
	}

	public virtual void LoadLevelBeginInternal()
	{		
	}

	public virtual void LoadLevelCompleteInternal()
	{		
	}

	/// <summary>
	/// Returns uiDisabled, so the result is true while a dialog, menu transition or node pop-in is
	/// in progress.
	/// </summary>
	protected override bool OnBackButtonPressed() 
	{
		if(uiDisabled)
		{
			return true;
		}
		return false;
	}
	
	void ReadTilesetInformation(TMXObject currentTMXObject)
	{
		
	}

	
	// We find the relevant challenge dot game object by name
	GameObject GetChallengeDotWithId(string challengeId)
	{
		
		// Returns null instead of throwing when no dot has this name.
		if(challengeGameObjectLookup.ContainsKey(challengeId))
		{
			return challengeGameObjectLookup[challengeId];
		}
		return null;
	}
	
	#region NewUserFirstTimeStripChoreography
	UnityEngine.Coroutine WelcomeToStripChoreography(string gameToReturnToName)
	{
		return StartCoroutine(WelcomeHelper(gameToReturnToName));
	}

	/// <summary>
	/// Moves the pins to the current challenge, waits 1.5 s, then opens its dialog with the buttons
	/// set up for the first challenge in a new zone, and unlocks the view once the dialog exists.
	/// </summary>
	protected virtual IEnumerator WelcomeHelper(string gameToReturnToName)
	{
		yield return StartCoroutine(MovePins(PlayerProgressManager.GetInstance().currentChallengeId));
		
		yield return new WaitForSeconds(1.5f);
		
		ShowChallenge("c" + PlayerProgressManager.GetInstance().currentChallengeId, (challengeDialog) => {
			StripChallengeDialogController scdc = (StripChallengeDialogController) challengeDialog;
			scdc.SetUpButtonsForFirstChallengeInNewZone(gameToReturnToName);
			EventManager.OnUnlockView();
		});
	}
	
	/// <summary>
	/// Animated pop-in pans the camera and staggers dots; otherwise dots appear one per frame with
	/// no camera movement.
	/// </summary>
	void PopInChallengeNodesForZone(int zoneIndex, bool releaveSuppression, bool doNotAnimate)
	{
		if(!doNotAnimate) 
		{
			StartCoroutine(NodePopInHelper(zoneIndex, releaveSuppression));
		}
		else
		{
			StartCoroutine(ShowNodesNoAnimation(zoneIndex, releaveSuppression));
		}
	}
	
	/// <summary>
	/// Reveals every dot of the zone one frame apart, with input, the back-to-me button and taps
	/// disabled meanwhile. The zone must have a dots group, or the lookup throws.
	/// </summary>
	IEnumerator ShowNodesNoAnimation (int zoneIndex, bool releaveSuppression)
	{
		uiDisabled = true;
		stripMovementController.SetInteractionEnabled(false);
		jumpToMeButton.SetActive(false);
		
		GameObject unlockPrefab = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Effects/DotUnlockEffect", (prefab) => {
			unlockPrefab = prefab;
		});
		
		List<GameObject> dots = challengeGameObjectLookupByGroup[zoneIndex.ToString()];
		foreach(GameObject dot in dots) 
		{
			ChallengeDotController dotController = dot.GetComponent<ChallengeDotController>();
			if(dotController != null) 
			{
				dot.gameObject.SetActive(true);

				if(dotController.isLocked) 
				{
					dotController.SetLocked();
				}
				
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_clickping_05, .5f, 0f, false, true, null, null);
				
				GameObject efx = GameObject.Instantiate(unlockPrefab);
				efx.transform.parent = dotController.transform;
				efx.transform.localPosition = new Vector3(0,0, -10);					
				Destroy  (efx, 0f);
			}
			
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		
		if(releaveSuppression) 
		{
			EventManager.OnSuppressPopup(false);
		}
		jumpToMeButton.SetActive(true);
		
		stripMovementController.SetInteractionEnabled(true);
		
		uiDisabled = false;
		
		JourneyController journeyController = MetaControllers.GetInstance().JourneyController;
		string playerJourneyKey = "seen" + journeyController.getCurrentJourney();

		// The first pop-in of a journey (stored key 0 or missing) shows the first challenge, but
		// only when the current journey is the active one; the key is then set to 1 either way.
		// CurrentGoals must be non-empty.
		if (PlayerPrefs.GetInt(playerJourneyKey) == 0)
		{
			if (journeyController.isActive() && 
			    journeyController.getCurrentJourneyName().ToLower() == journeyController.getActiveJourney().ToLower())
			{
				ChallengeProgress challengeMeta = PlayerProgressManager.GetInstance().GetMetaForChallengeId(PlayerProgressManager.GetInstance().currentChallengeId);
				EventManager.OnShowFirstChallenge(challengeMeta.CurrentGoals[0].ActionId);
			}

			PlayerPrefs.SetInt (playerJourneyKey, 1);
		}
		// Announces that pop-in is complete and releases the view lock.
		EventManager.OnStripNodePopInComplete();		
		EventManager.OnUnlockView();
	}

	#endregion
	/// <summary>
	/// Animated form of ShowNodesNoAnimation: pans through the zone's waypoints in 1 s, zooms out,
	/// then reveals each dot 0.35 s apart with an effect that lasts 3 s. It finishes with the same
	/// unlock, first-challenge and event steps.
	/// </summary>
	IEnumerator NodePopInHelper(int zoneIndex, bool releaveSuppression)
	{
		uiDisabled = true;
		stripMovementController.SetInteractionEnabled(false);
		jumpToMeButton.SetActive(false);
		
		float staggerTime = .35f;
		float efxLifetime = 3f;
		
		GameObject unlockPrefab = null;
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Effects/DotUnlockEffect", (prefab) => {
			unlockPrefab = prefab;
		});
		
		// Both the pan and the zoom are awaited before any dot appears.
		yield return StartCameraWaypointPanForZone(zoneIndex, 1);
		yield return StartCoroutine(stripMovementController.zoomOutToMax());

		List<GameObject> dots = challengeGameObjectLookupByGroup[zoneIndex.ToString()];
		foreach(GameObject dot in dots) 
		{
			ChallengeDotController dotController = dot.GetComponent<ChallengeDotController>();
			if(dotController != null) 
			{
				dot.gameObject.SetActive(true);

				if(dotController.isLocked) 
				{
					dotController.SetLocked();
				}
				
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_clickping_05, .5f, 0f, false, true, null, null);

				GameObject efx = GameObject.Instantiate(unlockPrefab);
				efx.transform.parent = dotController.transform;
				efx.transform.localPosition = new Vector3(0,0, -10);					
				Destroy  (efx, efxLifetime);
			}
			
			yield return new WaitForSeconds(staggerTime);
		}
		yield return new WaitForSeconds(staggerTime);
		
		if(releaveSuppression) 
		{
			EventManager.OnSuppressPopup(false);
		}
		jumpToMeButton.SetActive(true);
		
		stripMovementController.SetInteractionEnabled(true);

		uiDisabled = false;

		JourneyController journeyController = MetaControllers.GetInstance().JourneyController;
		string playerJourneyKey = "seen" + journeyController.getCurrentJourney();

		if (PlayerPrefs.GetInt(playerJourneyKey) == 0)
		{
			if (journeyController.isActive() && 
				journeyController.getCurrentJourneyName().ToLower() == journeyController.getActiveJourney().ToLower())		    
			{
				ChallengeProgress challengeMeta = PlayerProgressManager.GetInstance().GetMetaForChallengeId(PlayerProgressManager.GetInstance().currentChallengeId);
				EventManager.OnShowFirstChallenge(challengeMeta.CurrentGoals[0].ActionId);
			}

			PlayerPrefs.SetInt (playerJourneyKey, 1);
		}
		EventManager.OnStripNodePopInComplete();		
		EventManager.OnUnlockView();
	}
	
	protected UnityEngine.Coroutine StartCameraWaypointPanForZone(int zoneIndex, float totalPanTime)
	{
		return StartCoroutine(CameraWayPointHelper(zoneIndex, totalPanTime));
	}

	IEnumerator CameraWayPointHelper(int zoneIndex, float totalPanTime)
	{
		// Splits the total time evenly: 1 s over 4 waypoints gives 0.25 s for each tween and wait.
		// A zone with no waypoints does nothing, and a zone with no waypoint group makes the
		// lookup throw.
		List<GameObject> waypoints = cameraWaypointsLookupByGroup[zoneIndex.ToString()];
		Transform uiTransform = stripMovementController.GetUITransform();
		
		float panTime = totalPanTime / waypoints.Count;
		for(int i = 0; i < waypoints.Count; i++) 
		{
			GameObject wp = waypoints[i];
			// Converting the waypoint into the UI transform's local space and negating x and y
			// gives the UI position that puts the waypoint at the centre.
			Vector3 target = uiTransform.InverseTransformPoint(wp.transform.position);
			target.x = target.x * -1;
			target.y = target.y * -1;
			stripMovementController.TweenUIPositionTo(panTime, target);
			
			yield return new WaitForSeconds(panTime);
		}
	}

	/// <summary>
	/// Jumps straight to the zone's first waypoint with the same negated local point, without a
	/// tween; it logs an error when the zone has none.
	/// </summary>
	public virtual void PositionCameraToFirstWaypointForZone(int zoneIndex)
	{
		List<GameObject> waypoints = cameraWaypointsLookupByGroup[zoneIndex.ToString()];
		Transform uiTransform = stripMovementController.GetUITransform();
		
		if(waypoints.Count > 0) 
		{
			GameObject wp = waypoints[0];
			Vector3 target = uiTransform.InverseTransformPoint(wp.transform.position);
			target.x = target.x * -1;
			target.y = target.y * -1;
			stripMovementController.GetUITransform().localPosition = target;
		}
		else
		{
			UnityEngine.Debug.LogError ("You dod not define any waypoints for zone [" + zoneIndex + "]");
		}
	}

	// SLIDER RELATED
	
	// called when the back to me button is pressed
	public void BackToMeTapped() {
		GameObject challengeDot = null;
		// Does nothing if the current challenge has no dot; otherwise tweens the map over 0.5 s to
		// centre that dot.
		if ( challengeGameObjectLookup.TryGetValue("c" + PlayerProgressManager.GetInstance().currentChallengeId, out challengeDot) )
		{
			challengeDot = challengeGameObjectLookup["c" + PlayerProgressManager.GetInstance().currentChallengeId];
		
			Transform uiTransform = stripMovementController.GetUITransform();
			Vector3 tweenToPoint = challengeDot.transform.position;
			Vector3 target = uiTransform.InverseTransformPoint(tweenToPoint);
			target.x = target.x * -1;
			target.y = target.y * -1;
			stripMovementController.TweenUIPositionTo(0.5f, target, GoEaseType.QuadInOut, (AbstractGoTween tween) => {});
		}
	}

	// Called when the help button is pressed
	public virtual void HelpButtonTapped() {		
        // Does not open a second help dialog over an existing one. Otherwise the dialog that was
        // open is handed to the new help dialog as its restartDialog.
        Dialog restartDiag = DialogManager.GetInstance ().activeDialog;

		if(restartDiag != null && (restartDiag is StripHelpDialog))
		{
			return;
		}

		DialogManager.GetInstance().ShowDialogInAssetBundle("strip","prefabs/dialogs/StripHelpDialog", (d) => {
            d.restartDialog = restartDiag;
        });
	}

    //Called when the bottom left help button is pressed
    public virtual void LeftRoundelButtonTapped()
    {
        GameObject roundelDialog = null;

		// Only journeys whose data provides a roundel dialog show anything.
		if(sData != null)
		{
			roundelDialog = sData.leftRoundelDialog;
		}

        if (roundelDialog != null)
        {
            DialogManager.GetInstance().ShowDialog(roundelDialog);
        }
    }

	/// <summary>
	/// Tapping the me pin acts like tapping the current challenge's dot.
	/// </summary>
	public void MePinTapped()
	{
		string challengeId = "c" + PlayerProgressManager.GetInstance().currentChallengeId;
		ChallengeTapped(challengeId);
	}
	
	public virtual void SetupStripTutorialChoreography()
	{
		// default NO-OP
	}

	public void ShowFirstChallengeAfterWelcome (string gameToReturnToName)
	{
		WelcomeToStripChoreography(gameToReturnToName);
	}

	/// <summary>
	/// Turns dot taps off by blanking their message name and back on by restoring
	/// "ChallengeTapped", and enables or disables the me pin button. Every dot must carry a
	/// ScalingButton.
	/// </summary>
	protected void ToggleButtons(bool state)
	{
		foreach(KeyValuePair<string, GameObject> dot in challengeGameObjectLookup)
		{
			dot.Value.GetComponent<ScalingButton>().messageName = (state) ? "ChallengeTapped" : string.Empty;
		}

		mePin.GetComponent<ScalingButton>().SetButtonEnabled(state);
	}

	// Called when a challenge is tapped.
	public void ChallengeTapped(string challengeId) {

		if(uiDisabled)
		{
			return;
		}

		if (isDragging)
		{
			return;
		}

		ToggleButtons(false);

		// Keeps only the digits, so "c12" becomes 12; the challenge must have progress data, or
		// reading cp.Zone throws.
		int numericChallenge = int.Parse (Regex.Replace(challengeId, "[^0-9]", String.Empty));
		ChallengeProgress cp = PlayerProgressManager.GetInstance().GetMetaForChallengeId (numericChallenge);
		Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.AUTO_CHALLENGE_TAP), new Dictionary<string, string>() 
		{ 
			{ "st1", MetaControllers.GetInstance().JourneyController.getCurrentJourney() },
			{ "st2", cp.Zone.ToString() },
			{ "v", numericChallenge.ToString() }
		});

		SoundManager.GetInstance().PlaySoundEffect("strip", SoundList.SFX_strip_dot_select, .5f, 0f, false, true, null,null);
		ShowPressedEffectForChallengeId(challengeId);
		ShowChallenge(challengeId);
	}
	
	private void ShowPressedEffectForChallengeId(string challengeId)
	{
		// The indexer throws for an unknown name. The press effect is attached to the dot and
		// destroyed after 3 s.
		GameObject dot = challengeGameObjectLookup[challengeId];
		if(dot != null)
		{
			AssetBundleManager.GetAssetFromBundle<GameObject>("strip", "Prefabs/Effects/DotPressEffect", (prefab) => {
				GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
				go.transform.parent = dot.transform;
				go.transform.localPosition = Vector3.zero;
				Destroy(go, 3);
			});
		}
	}

	private void ShowActiveChallenge ()
	{
		ShowActiveChallenge(null);
	}
	
	public void ShowActiveChallenge (Action<Dialog> callback)
	{
		ShowChallenge ("c" + PlayerProgressManager.GetInstance().currentChallengeId, callback);
	}
	
	/// <summary>
	/// Ends any drag first so the map stops moving under the dialog. Substring(1) drops the leading
	/// "c", so "c7" opens challenge 7.
	/// </summary>
	public void ShowChallenge(string challengeId, Action<Dialog> callback = null)
	{
		stripMovementController.ForceEndDrag();
		ShowChallengeDialog(System.Convert.ToInt32(challengeId.Substring(1)), callback);
	}

	// called once per frame to update positions
	public override void Update() {
		base.Update();
		// Culling
		int prefabCount = 0;
		int prefabsPerFrame = 20;
		foreach(StripTile tile in stripTiles)
		{			
			if(tile.tilePosition.y < StripMovementController.MAX_Y && tile.tilePosition.y > StripMovementController.MIN_Y &&
			   tile.tilePosition.x < StripMovementController.MAX_X && tile.tilePosition.x > StripMovementController.MIN_X)
			{
				if(prefabCount < prefabsPerFrame)
				{
					if(tilePool.ShowTile(tile))
					{				
						prefabCount++;
					}
				}
				else
				{
					tilePool.ShowTile(tile, true);
				}
			}
			else{
				tilePool.HideTile(tile);
			}
		}
		
		// BOUNDS DEBUG
		if(mapOffsetAnchor != null)
		{
			// Draws the visible bounds as a red diagonal in the scene view.
			Vector3 minPos = mapOffsetAnchor.transform.TransformPoint(new Vector3(StripMovementController.MIN_X, StripMovementController.MIN_Y, 0));
			Vector3 maxPos = mapOffsetAnchor.transform.TransformPoint(new Vector3(StripMovementController.MAX_X, StripMovementController.MAX_Y, 0));
			UnityEngine.Debug.DrawLine(minPos, maxPos, Color.red);
		}
		
		CheckJumpToMePinVisibility();

		// Check if we are draggin
		if (Input.GetMouseButtonDown(0))
		{
			isDragging = false;
			fingerDownPosition = Input.mousePosition;
		}
		else if (Input.GetMouseButton(0) && Vector3.Distance(fingerDownPosition, Input.mousePosition) > 100f)
		{
			isDragging = true;
		}
	}
	
	private void CheckJumpToMePinVisibility()
	{
		// Runs only while map interaction is enabled, so the pop-in coroutines that disable
		// interaction keep their own control of this button.
		if(jumpToMeButton != null && mePin != null && stripMovementController.IsInteractionEnabled())
		{
			if(mePin.transform.localPosition.y < StripMovementController.MAX_Y && mePin.transform.localPosition.y > StripMovementController.MIN_Y &&
			   mePin.transform.localPosition.x < StripMovementController.MAX_X && mePin.transform.localPosition.x > StripMovementController.MIN_X)
			{
				jumpToMeButton.SetActive(false);
				return;
			}
			
			
			jumpToMeButton.SetActive(true);
		}
	}
	
	protected IEnumerator MovePinToCurrentChallenge() {
		yield return StartCoroutine(MovePins(PlayerProgressManager.GetInstance().currentChallengeId));
	}
	
	/// <summary>
	/// Centres the map on the target dot and moves the me pin there. If the pin is already shown,
	/// the friend pins on the target node and the me pin pop down first. After a 0.5 s tween the
	/// pin lands on the dot, the best friend pin on the node it left pops back up, dot effects move
	/// to the new node and the pin pops up. The target dot must exist.
	/// </summary>
	protected IEnumerator MovePins(int toChallengeId) 
	{
		string name = "c" + toChallengeId;
		GameObject dot = GetChallengeDotWithId(name);

		// When the journey being viewed is not the active journey, the pin is only reparented and
		// no move or pop-up happens.
		if(MetaControllers.GetInstance().JourneyController.isActive () && MetaControllers.GetInstance().JourneyController.getActiveJourney() != MetaControllers.GetInstance().JourneyController.getCurrentJourneyData().ServerId) {
			mePin.transform.parent = dot.transform.parent;
			yield break;
		}

		RemoveDotEffects();

		mePin.transform.parent = dot.transform.parent;
		
		if (mePin.activeSelf)
		{
			// Run down the pin
			List<FriendPinController> friendsAtNode = friendPins.GetValueList(toChallengeId);
			
			foreach(FriendPinController friend in friendsAtNode) 
			{
				friend.PopDownFriendPin();
			}
			yield return new WaitForSeconds(0.75f);
			yield return StartCoroutine(mePinController.coPopdownMePin());
			
		} else {
			// The first placement starts from zero scale so PopupMePin can grow it in.
			mePin.transform.localScale = Vector3.zero;
			mePin.SetActive(true);
		}
		
		Vector3 targetPos = -mapOffsetAnchor.transform.localPosition - dot.transform.localPosition;
		stripMovementController.TweenUIPositionTo( 0.5f, new Vector3(targetPos.x, targetPos.y, -1), GoEaseType.QuadInOut, (AbstractGoTween tween2) =>
		              {
			mePin.transform.localPosition = new Vector3(dot.transform.localPosition.x,
			                                            dot.transform.localPosition.y,
			                                            mePinZPosition);
			
			// The node the pin is leaving; its friend pin was hidden while the me pin stood there.
			List<FriendPinController> friendsAtNode = friendPins.GetValueList(mePinChallengeNodeLocation);
			if(friendsAtNode.Count > 0 && mePinChallengeNodeLocation != toChallengeId) {
				FriendPinController friendToDisplay = DetermineFriendPinToShow(friendsAtNode);
				friendToDisplay.PopupFriendPin(friendToDisplay.Prefab.transform.localScale.x);
			}
			
			mePinChallengeNodeLocation = toChallengeId;
			ShowDotEffectsForChallengeId(toChallengeId);
			
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_ui_rewards_button_click, .5f, 0f, false, true);
			mePinController.PopupMePin();
			
		} );
		
		// Matches the 0.5 s tween, so callers resume roughly when the pin lands.
		yield return new WaitForSeconds(0.5f);
		
	}
	
	/// <summary>
	/// Container holding the effects on the selected dot; RemoveDotEffects destroys it, together
	/// with its children.
	/// </summary>
	private GameObject currentlySelectedDotEffects = null;
	
	protected List<GameObject> selectedChallengeEffectsPrefabs = new List<GameObject>();
	
	void RemoveDotEffects()
	{
		if(currentlySelectedDotEffects != null)
			Destroy (currentlySelectedDotEffects);
	}
	
	/// <summary>
	/// Replaces any previous effects with a fresh container under the dot, holding one instance of
	/// each prefab loaded in PrepareView. Nothing is spawned when the dot is unknown.
	/// </summary>
	void ShowDotEffectsForChallengeId(int toChallengeId)
	{
		RemoveDotEffects ();
		
		GameObject dot = GetChallengeDotWithId ("c" + toChallengeId);
		if(dot != null) {
			currentlySelectedDotEffects = new GameObject();
			currentlySelectedDotEffects.name = "DotEffects";
			currentlySelectedDotEffects.transform.parent = dot.transform;
			currentlySelectedDotEffects.transform.localPosition = Vector3.zero;
			
			foreach(GameObject prefab in selectedChallengeEffectsPrefabs) 
			{
				GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
				go.transform.parent = currentlySelectedDotEffects.transform;
				go.transform.localPosition = Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// Hides the newly unlocked zone's dots and moves to the previous zone's waypoints within 0.1
	/// s, so the next pop-in starts from there. Zone 1 has no previous zone, so it uses its own:
	/// unlocking zone 3 pans zone 2, unlocking zone 1 pans zone 1.
	/// </summary>
	protected virtual void PrepareForZoneUnlock(int zoneUnlocked)
	{
		isPreparingForZoneUnlock = true;
		MakeActiveChallengesVisible(PlayerProgressManager.GetInstance().currentStripState, zoneUnlocked.ToString());
		StartCameraWaypointPanForZone(( zoneUnlocked == 1 ? zoneUnlocked : zoneUnlocked - 1 ), 0.1f);
	}
	
	void ActivateChallenge (int challengeId)
	{
		ActivateChallenge(challengeId, null);
	}
	
	/// <summary>
	/// Locks the view, closes dialogs and records the new challenge locally before telling the
	/// server; the server callbacks only log. The pin move and game launch start right away without
	/// waiting for the reply.
	/// </summary>
	void ActivateChallenge(int challengeId, string gameID)
	{
		EventManager.OnLockView(true);
		DialogManager.GetInstance().DismissDialog();
		PlayerProgressManager.GetInstance().ActivateNewChallenge(challengeId);
		
		DotNetMobileServer.GetInstance().Strip_ActivateChallenge(challengeId,
		                                                         (state)=>{ Trace.TraceInformation("Changed challenge!");},
		                                                         () => { Trace.TraceWarning("Failure activating challenge");});
		
		ChoreographNewChallengeActivation(challengeId, gameID);
	}
	
	protected UnityEngine.Coroutine ChoreographNewChallengeActivation(int challengeId, string gameId)
	{
		return StartCoroutine(NewChallengeActivationHelper(challengeId, gameId));
	}

	/// <summary>
	/// Moves the pins, waits 1 s, then takes the first goal that matches gameId, or any goal when
	/// gameId is null, and whose PercentComplete is below 1. A locked game only logs and restores
	/// input. An unlocked game is launched straight away when its bundle is cached; otherwise a
	/// load dialog opens first. Only that one goal is considered before the loop breaks.
	/// </summary>
	protected virtual IEnumerator NewChallengeActivationHelper(int challengeId, string gameId)
	{
		yield return StartCoroutine(MovePins(challengeId));
		yield return new WaitForSeconds(1f);
		
		DorveRo.Network.Models.Challenges.ChallengeProgress nextChallenge = PlayerProgressManager.GetInstance().GetMetaForChallengeId(challengeId);
		// open the next game in line
		
		if(nextChallenge != null) 
		{
			
			foreach(GoalProgress g in nextChallenge.CurrentGoals)
			{
				if(g.ActionId == gameId || gameId == null)
				{
					if (g.PercentComplete < 1)
					{
						string gameName = g.ActionId;

						if(PlayerProgressManager.GetInstance().HasPlayerUnlockedGame(g.ActionId)) 
						{
							if(!AssetBundleManager.IsBundleCached(ConfigManager.Config.GetBundleForGame(g.ActionId)))
							{
								DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/LoadGameDialog", (dialog) =>
								{	
								LoadGameDialog loadDialog = ((LoadGameDialog)dialog);
								loadDialog.Init(gameName);
								loadDialog.SetOkCallback(delegate(Dialog d) {
									SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_playgame_select, .5f, 0f, false, true);
									GuiWidgetManager.GetInstance().EnableInput(false);
									
									// gameName is set from the goal's ActionId above, so with a
									// null gameId this branch launches the goal's game.
									if(string.IsNullOrEmpty(gameId) && !string.IsNullOrEmpty(gameName)) {
										string message = string.Format("Trying to transition to GAME {0}", gameName);
										Trace.TraceInformation(message);
										EventManager.OnTransitionToGame(gameName, null, ViewTransition.Type.GAME);
									} else if(!string.IsNullOrEmpty(gameId)) {
										string message = string.Format("Trying to transition to GAME {0}", gameId);
										Trace.TraceInformation(message);
										EventManager.OnTransitionToGame(gameId, null, ViewTransition.Type.GAME);
									} else {
										string message = string.Format("Trying to transition to JOURNEY_VIEW");
										Trace.TraceInformation(message);
										EventManager.OnTransitionToMenu("Journey");
									}
								});
								loadDialog.SetCancelCallback(delegate(Dialog d) {
									// Cancelling restores input and dot taps, and leaves the
									// player on the strip.
									GuiWidgetManager.GetInstance().EnableInput(true);
									DialogManager.GetInstance().DismissDialog();
									ToggleButtons(true);
									
								});
								});
							}
							else if(string.IsNullOrEmpty(gameId) && !string.IsNullOrEmpty(gameName)) {
								EventManager.OnTransitionToGame(gameName, null, ViewTransition.Type.GAME);
							} else if(!string.IsNullOrEmpty(gameId)) { 
								EventManager.OnTransitionToGame(gameId, null, ViewTransition.Type.GAME);
							} else {
								EventManager.OnTransitionToPrevious();
							}										
						} 
						else
						{
							Trace.TraceWarning(String.Format("Cannot launch [{0}] because it is still locked. Did you Cheat?!?", g.ActionId));
							
							EventManager.OnUnlockView();
							GuiWidgetManager.GetInstance().EnableInput(true);
						}
						break;
					}
				}
			}
		}
		// Runs on every path, including after a transition or dialog has been started.
		EventManager.OnUnlockView();
	}
	
	/// <summary>
	/// Linear search of the current strip state; returns null when there is no state or no
	/// challenge with this id.
	/// </summary>
	ChallengeProgress getMetaForChallengeId(int challengeId) 
	{
		JourneyStateResponse a = PlayerProgressManager.GetInstance().currentStripState;
		
		if(a == null)
		{
			return null;
		}
		
		foreach(ChallengeProgress cp in a.Challenges) 
		{
			if(cp.ChallengeId == challengeId) 
			{
				return cp;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The skip dialog starts the follow-up flow only when it is dismissed.
	/// </summary>
	void HandleChallengeSkip()
	{
		DialogManager.GetInstance().ShowDialogInAssetBundle("main","prefabs/Dialogs/Challenges/ChallengeSkippedDialog", delegate(Dialog d) {
			
			d.SetDismissedCallback(delegate() {
				StartCoroutine(SkipChallengeFlow());
			});
			
		});
	}

	/// <summary>
	/// Refreshes dot visibility, moves the pins to the now-current challenge, then opens its
	/// dialog.
	/// </summary>
	IEnumerator SkipChallengeFlow() 
	{
		MakeActiveChallengesVisible(PlayerProgressManager.GetInstance().currentStripState);
		yield return StartCoroutine(MovePins(PlayerProgressManager.GetInstance().currentChallengeId));
		ShowActiveChallenge();
	}	
	
	/// <summary>
	/// The challenge must have progress data, since a null result makes reading Zone throw.
	/// </summary>
	int ZoneFromChallengeId(int id)
	{
		ChallengeProgress progress = PlayerProgressManager.GetInstance().GetMetaForChallengeId(id);
		return progress.Zone;
	}
}
