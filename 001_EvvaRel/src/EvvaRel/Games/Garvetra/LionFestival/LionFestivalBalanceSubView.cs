/*
 * Runs the Lion Festival balance bonus screen, where the player picks either free spins or a
 * credit prize. PrepareView reads the slots meta data, decides whether the choice is skipped,
 * picks the offer data, and loads the scene and both buttons hidden and disabled.
 * PlayOpeningAnimation then plays the intro and either enables the buttons or collects the prize
 * on its own. PlayFreeSpins and CollectPrize each disable the buttons first, then run a chain of
 * coroutines that calls the server and transitions back to the game. On the credit path the amount
 * is revealed digit by digit, as wide as MaxChips, before cashing out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;
using EvvaRel.Framework;

namespace EvvaRel.Games.Garvetra.LionFestival
{
public class LionFestivalBalanceSubView : SubViewController
{
	//Child objects created on initialize of the view
	public GameObject scene = null;
	/// <summary>
	/// Found under the scene as BonusCamera; its Animation plays cameraAnim_start in both opening
	/// paths and cameraZoomInLeft on collect.
	/// </summary>
	public Camera bonusCamera = null;
	public GameObject freeSpinsButton = null;
	public GameObject collectButton = null;
	public GameObject WinDialogue = null;
	
	//Control views
	private GameObject orbs = null;
	/// <summary>
	/// Animator on the scale model; the two choice paths set its fg_select or cp_select bool.
	/// </summary>
	private Animator bofAnimator = null;
	
	//Prize related data
	private long MaxChips = 0;
	/// <summary>
	/// Remaining free spins from the first free spin state, shown on the free spins button; stays 0
	/// when the choice is skipped.
	/// </summary>
	private int Freespins = 0;
	
	//Do I need to go through the bonus route?
	private bool SkipToCreditsCollect = false;
	
	//BofA data struct from the Slots meta
	private EvvaRel.Games.Garvetra.LionFestival.BalanceOfFortuneAvailable bofa;

	//Methods
	public override List<string> GetBundleDependencies()
	{
		// Keeps the base view's bundles and adds the main, shared Garvetra and Lion Festival
		// bundles that this view loads prefabs and sounds from.
		List<string> deps = base.GetBundleDependencies();
		deps.AddRange(new List<string>(){"main", ConfigManager.Config.GetBundleForGame("CommonGarvetra"), ConfigManager.Config.GetBundleForGame("LionFestival")});
		return deps;
	}
	
	public override void OnViewWillAppear()
	{
		EventManager.OnLockView(true);
		EventManager.OnSuppressPopup(true);
	}
	
	public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
	{
		// Only the header bar, chips, loyalty and level items show; every other HUD type falls
		// through to false.
		var state = false;
		switch (type)
		{
			case MainViewHUDItem.Type.HEADERBAR:
			case MainViewHUDItem.Type.CHIPS:
			case MainViewHUDItem.Type.LOYALTY:
			case MainViewHUDItem.Type.LEVEL:
				state = true;
				break;
		}
		return state;
	}

	public override IEnumerator PrepareView()
	{
		// Get prize amounts
		var meta = GameManager.GetInstance().GetMetaData() as MetaData;
		
		// With no free spin state there is no choice to offer, so SkipToCreditsCollect sends the
		// opening straight to the credit prize.
		if(meta.SlotsState.FreeSpinState.Length > 0)
			Freespins = meta.SlotsState.FreeSpinState[0].NumRemainingFreeSpins;
		else
			SkipToCreditsCollect = true;
			
		// A fresh spin result carries the offer just won and must be the Lion Festival SpinResult
		// for the cast to work; otherwise the offer comes from the slots state. In both cases only
		// entry 0 is used.
		if(meta.SlotsState.LastSpinResult != null) //if we just won out the scene to show
			bofa = (meta.SlotsState.LastSpinResult as EvvaRel.Games.Garvetra.LionFestival.SpinResult).BOFA[0];
		else
			bofa = meta.SlotsState.BOFA[0];

		// Create scene and children objects
		yield return AssetBundleManager.GetAssetFromBundle(
		    ConfigManager.Config.GetBundleForGame("LionFestival"),
		    "prefabs/Slots/Bonus/LionFestivalBalance",
		    delegate (GameObject prefab) 
		    {
		    	//Create Scene from loaded prefab
		    	this.scene = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter, Vector3.zero);
				// These lookups happen once here, because PlayOpeningAnimation and the choice
				// coroutines use the camera, dialogue, animator and orbs fields directly.
				this.bonusCamera = this.scene.transform.Find("BonusCamera").GetComponent<Camera>();
				//We close to scene, so speed up its start
				this.bonusCamera.GetComponent<Animation>().GetComponent<Animation>()["cameraAnim_start"].speed = 1.25f;
				this.WinDialogue = this.scene.transform.Find("WinDialogue").gameObject;
				//Track the scene. We will destroy it when we leave this view controller
				this.viewObjects.Add(this.scene);
				//Grab objects in the scene we need to control
				this.bofAnimator = this.scene.transform.Find("Models/scale_doublesided_chains").gameObject.GetComponent<Animator>();
				// RotateOrbsOnBase and LerpOrbsColor both act on this object; the rotation is
				// started by its string name so DisableButtons can stop it with the same string.
				this.orbs = this.scene.transform.Find("Models/orbs_no_animation").gameObject;
				//Start one animation, slow spin all the time
				StartCoroutine("RotateOrbsOnBase");
			});
		
		yield return AssetBundleManager.GetAssetFromBundle(
		    ConfigManager.Config.GetBundleForGame("LionFestival"),
		    "prefabs/Slots/Bonus/FreeSpinsButton",
		    delegate (GameObject prefab)
		    {
		        // The offset places this button 300 units in from the lower right, mirroring the
		        // collect button at the lower left.
		        this.freeSpinsButton = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerRight, new Vector3(-300, 306, 0));
				var scalingbutton = this.freeSpinsButton.GetComponent<ScalingButton>();
				// The button targets this view's GameObject and stays disabled and inactive until
				// the opening animation ends.
				scalingbutton.targetObject = this.gameObject;
				scalingbutton.SetButtonEnabled(false);
				// FSAvailable shows the count read above, so Freespins must be set before this
				// callback runs.
				this.freeSpinsButton.transform.Find("FSAvailable").GetComponent<tk2dTextMesh>().text = this.Freespins.ToString();
				this.freeSpinsButton.SetActive(false);
			});
		
		yield return AssetBundleManager.GetAssetFromBundle(
		    ConfigManager.Config.GetBundleForGame("LionFestival"),
		    "prefabs/Slots/Bonus/CollectButton",
		    delegate (GameObject prefab)
		    {
		        this.collectButton = InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.LowerLeft, new Vector3(300, 306, 0));
				var scalingbutton = this.collectButton.GetComponent<ScalingButton>();
				scalingbutton.targetObject = this.gameObject;
				scalingbutton.SetButtonEnabled(false);
				// bofa must already be chosen above. MaxChips stored here sets how many digits
				// FakeAmount later rolls, and the Min and Max labels show the offer's range.
				this.MaxChips = bofa.MaxChips;
				this.collectButton.transform.Find("Min").GetComponent<tk2dTextMesh>().text = bofa.MinChips.ToString();
				this.collectButton.transform.Find("Max").GetComponent<tk2dTextMesh>().text = bofa.MaxChips.ToString();
				this.collectButton.SetActive(false);
			});
			
		// The base preparation runs only after all three prefabs have loaded.
		yield return StartCoroutine(Base_ViewController_PrepareView());
	}
	
	public override IEnumerator PlayOpeningAnimation()
	{
		// In the normal path the intro and music play, and after 6.5 seconds both buttons turn on
		// with their idle glow.
		if(!SkipToCreditsCollect)
		{
			//Start scene intro and make scene act like a button press to hide main UI
			this.bonusCamera.GetComponent<Animation>().Play("cameraAnim_start");
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalTrans1, 0.5f);
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalBGM_Intro, 0.5f, 4f);
			// The loop starts 6.3 seconds in, after the intro, and keeps playing until
			// DisableButtons stops it.
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalBGM_Loop, 0.5f, 6.3f, true);
			// The buttons stay hidden until the camera intro has had time to finish.
			yield return new WaitForSeconds(6.5f);
			
			//Start waiting for buttons to be pressed
			this.freeSpinsButton.SetActive(true);
			this.collectButton.SetActive(true);
			this.collectButton.GetComponent<ScalingButton>().SetButtonEnabled(true);
			this.freeSpinsButton.GetComponent<ScalingButton>().SetButtonEnabled(true);
			this.collectButton.transform.Find("PanelGlowIdle").gameObject.SetActive(true);
			this.freeSpinsButton.transform.Find("PanelGlowIdle").gameObject.SetActive(true);
		}
		else
		{
			//Start scene intro and make scene act like a button press to hide main UI
			this.bonusCamera.GetComponent<Animation>().Play("cameraAnim_start");
			yield return null; //Needs 1 frame to "take" who knows why
			//Set the animation to the end state
			this.bonusCamera.GetComponent<Animation>()["cameraAnim_start"].time = 7.5f;
			// After a two second pause the credit prize is collected with no button press.
			yield return new WaitForSeconds(2.0f);
			//Just pick the credit bonus as pre lion
			this.CollectPrize();
		}
	}
	
	//Start of main orb rotation
	public IEnumerator RotateOrbsOnBase()
	{
		// Starts at 0 each time the coroutine starts and runs until it is stopped, turning the
		// orbs about the negative Y axis at 15 degrees per second.
		float angle = 0;
		while(true)
		{
			angle += 15 * Time.deltaTime % 360;
			this.orbs.transform.rotation = Quaternion.Euler(new Vector3(0, -angle, 0));
			yield return null;
		}
	}
	//End of main orb rotation
	
	//Start of free spins path
	public void PlayFreeSpins()
	{
		// The buttons are disabled first so a second press cannot also start the credit path; the
		// orb fade to blue runs alongside the choreography.
		this.DisableButtons();
		StartCoroutine(LerpOrbsColor(new Color(0f, 0f, 1f)));
		StartCoroutine(DoFreeSpinsCoreography());
	}
	
	public IEnumerator DoFreeSpinsCoreography()
	{
		// fg_select drives the free game side of the scale; the idle plaque glows go off while the
		// free game flare and the blue orb glow come on.
		this.bofAnimator.SetBool("fg_select", true);
		this.freeSpinsButton.transform.Find("PanelGlowSelected").gameObject.SetActive(true);
		this.scene.transform.Find("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_L/Plate_L/TextL/ScalePlaqueGlowIdleFreeGame").gameObject.SetActive(false);
		this.scene.transform.Find("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_R/Plate_R/TextR/ScalePlaqueGlowIdleCreditPrize").gameObject.SetActive(false);
		this.scene.transform.Find("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_L/Plate_L/TextL/BalanceBigLensFlareFreeGame").gameObject.SetActive(true);
		this.scene.transform.Find("Models/orbs_no_animation/Ground/Base/Base_End/OrbsGlowBlue").gameObject.SetActive(true);
		
		//Tell the server we are freespinning
		yield return new WaitForSeconds(4.0f);
		// After four seconds of animation the server offer is cleared, and on success the game is
		// re-entered with the current slots state from the meta data.
		DotNetMobileServer.GetInstance().LionFestival_BalanceOfFortune_Clear(
			delegate() 
			{
				var meta = GameManager.GetInstance().GetMetaData() as MetaData;
				EventManager.OnTransitionToGame("LionFestival", meta.SlotsState, ViewTransition.Type.BONUSGAME_OUT, false);
			});
		// This runs once the clear call returns, outside its callback.
		this.WinDialogue.SetActive(false);
	}
	//End of free spins path
	
	//Start of credit amount path
	public void CollectPrize()
	{
		// Follows the same order as the free spins path: disable the buttons, fade the orbs to
		// red, then run the collect choreography. PlayOpeningAnimation also calls this directly
		// when the choice is skipped.
		this.DisableButtons();
		StartCoroutine(LerpOrbsColor(new Color(1f, 0f, 0f)));
		StartCoroutine(CollectBalancePrize());
	}
	
	/// <summary>
	/// Fades the orb material from its current color to finalColor over one second, taking one
	/// linear step per frame.
	/// </summary>
	private IEnumerator LerpOrbsColor(Color finalColor)
    {
        Transform OrbsToColor = orbs.transform.Find("optimized_scene_mesh/orbs").transform;
        Color startingColor = OrbsToColor.GetComponent<Renderer>().material.color;
		Color updatedColor = new Color ();
        float elapsedTime = 0.0f;
        float dt = 0.0f;
		float duration = 1.0f;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // dt is elapsed time over duration, for example 0.5 after half a second; it can pass 1
            // on the last frame, and Mathf.Lerp clamps that.
            dt = (elapsedTime / duration);
            updatedColor.r = Mathf.Lerp(startingColor.r, finalColor.r, dt);
            updatedColor.g = Mathf.Lerp(startingColor.g, finalColor.g, dt);
            updatedColor.b = Mathf.Lerp(startingColor.b, finalColor.b, dt);
            OrbsToColor.GetComponent<Renderer>().material.color = updatedColor;
            yield return null;
        }
		// Sets the exact target once the loop ends, including its alpha.
		OrbsToColor.GetComponent<Renderer>().material.color = finalColor;
	}
	
	private IEnumerator CollectBalancePrize()
	{
		// cp_select drives the credit side of the scale; the credit flare and the red orb glow
		// come on and both idle plaque glows go off.
		this.bofAnimator.SetBool("cp_select", true);
		this.collectButton.transform.Find("PanelGlowSelected").gameObject.SetActive(true);
		this.scene.transform.Find("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_R/Plate_R/TextR/BalanceBigLensFlareCreditPrize").gameObject.SetActive(true);
		this.scene.transform.Find("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_L/Plate_L/TextL/ScalePlaqueGlowIdleFreeGame").gameObject.SetActive(false);
		this.scene.transform.Find("Models/scale_doublesided_chains/Ground/Body/Arm_ALL/Arm_R/Plate_R/TextR/ScalePlaqueGlowIdleCreditPrize").gameObject.SetActive(false);
		this.scene.transform.Find("Models/orbs_no_animation/Ground/Base/Base_End/OrbsGlowRed").gameObject.SetActive(true);
		yield return new WaitForSeconds(3.5f);
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalSweep, 0.5f);
		yield return new WaitForSeconds(0.5f);
		this.HideButtons();
		// After four seconds the buttons are removed and the camera zooms toward the win display.
		this.bonusCamera.GetComponent<Animation>().Play("cameraZoomInLeft");
		
		//Tell the server we collected our balance of fortune bonus
		if(SkipToCreditsCollect)
		{
			// In the skip path the amount is the MoneyLeft already held in bofa, and no create
			// call is made.
			StartCoroutine(FinalAmountAnticipation(this.bofa.MoneyLeft));
		}
		else
		{
			// Otherwise the server creates the balance of fortune and returns its state. The
			// reveal starts only in the success callback, and the failure callback is empty.
			DotNetMobileServer.GetInstance().LionFestival_BalanceOfFortune_Create(
				delegate(DorveRo.Network.Models.Games.Garvetra.LionFestival.BalanceOfFortuneState response) 
				{
					StartCoroutine(FinalAmountAnticipation((long)response.MoneyLeft));
				},
				delegate() {
				}
			);
		}
		yield return null;
	}
	
	/// <summary>
	/// Shows the win dialogue, logs the win, displays the amount, then cashes out with the server
	/// and exits. The same amount string is used for both the analytics value and the display.
	/// </summary>
	private IEnumerator FinalAmountAnticipation(long amount)
	{
		yield return new WaitForSeconds(1.0f);
		this.WinDialogue.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		var creditsWon = this.WinDialogue.transform.FindChild("WinAmount").gameObject;
		creditsWon.SetActive(true);
		var amountText = amount.ToString();
		
		// Event: User bonus spin
		DorveRo.Analytics.Singleton<DorveRo.Analytics.UniversalAnalyticsManager>.Instance.LogEventWithParameters(
			ConfigManager.Analytics.GetCommonTrackingEvent(DorveRo.Analytics.TrackingCommon.BonusWin),
				new Dictionary<string, string>{
				{ "st1", "Games" },
				{ "st2", "LionFestival" },
				{ "st3", "LionFestival_CreditsBonus" },
				{ "n", "paid"},
				{ "v", amountText},
			});

		// The segmentation tracker receives the amount as a number, not a string.
		DorveRo.Segmentation.Singleton<DorveRo.Segmentation.LeanplumManager>.Instance.Track(DorveRo.Segmentation.LeanplumEventId.BONUS_GAME, new Dictionary<string, object>{
				{ "game", "LionFestival"},
				{ "bonusGame", "LionFestival_CreditsBonus"},
				{ "chips", amount},
			});

		//If we skip to this screen we're doing a restore, so just set it
		if(this.SkipToCreditsCollect)
		{
			creditsWon.GetComponent<tk2dTextMesh>().text = amountText;
			yield return new WaitForSeconds(2.0f);
		}
		else
		{
			// Otherwise the digits roll in through FakeAmount, which must finish before the two
			// second hold.
			yield return StartCoroutine(FakeAmount(creditsWon.GetComponent<tk2dTextMesh>(), amountText));
			yield return new WaitForSeconds(2.0f);
		}
		
		//Let the server know we've completed our Balance of Fortune
		DotNetMobileServer.GetInstance().LionFestival_BalanceOfFortune_CashOutAndClear(
			delegate(DorveRo.Network.Models.Games.Garvetra.LionFestival.BalanceOfFortuneClaimResult response) {
				// On success the common response events fire, the cached slots state drops its
				// free spin state and the view exits; the failure callback is empty.
				TriggerCommonDtoEvents.TriggerAllEvents(response.Common);
			
				var meta = GameManager.GetInstance().GetMetaData() as MetaData;
				var state = meta.GetState("SlotsState") as State;
				state.ClearFreeSpinState();
				StartCoroutine(ExitBonusGame());
			}, delegate{
			}
		);
	}
			   
	private IEnumerator ExitBonusGame()
	{
		// Refreshes the chip display before leaving.
		EventManager.OnUpdateChipDisplay(true, true);
		//Wait a bit so we don't update too soon and cause a race condition
		yield return new WaitForSeconds(5.0f);
		// Passes a null state, unlike the free spins path, which passes the slots state.
		EventManager.OnTransitionToGame("LionFestival", null, ViewTransition.Type.BONUSGAME_OUT, false);
		this.WinDialogue.SetActive(false);
	}
	//End of credit amount path
	
	
	private void DisableButtons()
	{
		// Stops the orb spin that PrepareView started by name, then stops the background loop and
		// plays the selection sounds, the second one delayed by a second.
		StopCoroutine("RotateOrbsOnBase");
		
		//Sloppy but fast
		SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.garvetra_BalBGM_Loop);
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalButton, 0.5f);
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalPickFeat, 0.5f, 1.0f);
		// Both buttons lose input and their idle glow here; the credit path deactivates them later
		// through HideButtons.
		this.collectButton.GetComponent<ScalingButton>().SetButtonEnabled(false);
		this.collectButton.transform.Find("PanelGlowIdle").gameObject.SetActive(false);
		this.freeSpinsButton.GetComponent<ScalingButton>().SetButtonEnabled(false);
		this.freeSpinsButton.transform.Find("PanelGlowIdle").gameObject.SetActive(false);
	}
	
	public void HideButtons()
	{
		this.collectButton.SetActive(false);
		this.freeSpinsButton.SetActive(false);
	}
	
	//Super cool anticipation display
	private IEnumerator FakeAmount(tk2dTextMesh text, string amountText)
	{
		///Fake number stuff/camera movement
		SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalSnareRoll, 0.5f, 0f, true);
		// Rolls random digits into a string as wide as MaxChips and locks in the real amount one
		// digit at a time from the right. The first digit locks after more than 2 seconds and the
		// second 1 second later; after the third lock each gap is 2.3 seconds. For example,
		// MaxChips 50000 and amount 1200 give five slots, and the locks set 0, 0, 2, 1 and then 0
		// for the slot past the amount's length, ending on 01200.
		int maxChars = this.MaxChips.ToString().Length;
		char[] charValues = this.MaxChips.ToString().ToCharArray();
		// Times come from Time.time, and currentTime is refreshed after each yield, so a lock and
		// a reroll can happen in the same frame.
		float startTime = Time.time;
		float step = 2.0f;
		float lastStep = startTime;
		// Unlocked digits are rerolled whenever more than 0.04 seconds have passed, which is at
		// most once per frame.
		float fakeStep = 0.04f;
		float lastFakeStep = startTime;
		int stepsTaken = 0;
		float currentTime = startTime;
		// charsToSet counts the leftmost slots still rolling and drops by one with each lock.
		int charsToSet = maxChars;
		while(stepsTaken < maxChars)
		{
			float delta = currentTime - lastStep;
			// On a lock, step is reset to 1 second and may be raised to 2.3 below before the next
			// wait.
			if(delta > step)
			{
				step = 1.0f;
				lastStep = currentTime;
				stepsTaken++;
				charsToSet--;
				
				//Hidden credits, just keep adding 0
				if(stepsTaken > amountText.Length)
					charValues[maxChars - stepsTaken] = '0';
				else
					charValues[maxChars - stepsTaken] = amountText[amountText.Length - stepsTaken];
				
				// The last lock plays the final hit, explosion and impact sounds and breaks out of
				// the loop.
				if(stepsTaken == maxChars)
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_BalHit6", 0.5f);
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalExplosionSingle, 0.5f);
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalImpactSingle, 0.5f);
					break; //Okay we're done here
				}
				else if(stepsTaken < 6)
				{
					// Locks 1 to 5 play numbered hit sounds; a lock of 6 or more that is not the
					// last happens only when MaxChips has more than six digits, and it uses hit 5
					// in the branch below.
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_BalHit" + stepsTaken, 0.5f);
					if(stepsTaken == 3) //Okay we're slowing down to ending but haven't gotten there yet, keep an eye on stepsTaken
					{ //We've technically now taken 4 steps, but we are in hit 3 from before
						// Lock 3 also swaps the snare roll for a crescendo.
						step = 2.3f;
						SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.garvetra_BalSnareRoll);
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalSnareCrescendo, 0.5f); //Snare Cresc
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalSweep, 0.5f);
					}
					else if(stepsTaken > 3)
					{
						step = 2.3f;
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalExplosionSingleShort, 0.5f);
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalSnareCrescendo, 0.5f); //Snare Cresc
						SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalSweep, 0.5f);
					}
				}
				else //Forced slowdown to stop
				{
					step = 2.3f;
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), "audio/garvetra_BalHit5", 0.5f);
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalExplosionSingleShort, 0.5f);
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalSnareCrescendo, 0.5f); //Snare Cresc
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("CommonGarvetra"), SoundList.garvetra_BalSweep, 0.5f);
				}
			}
			
			///Fake number stuff
			if(currentTime - lastFakeStep > fakeStep)
			{
				for(int i = 0; i < charsToSet; i++)
				{					
					// Random.Range with int arguments excludes the maximum, so the rolled digits
					// run from 0 to 8.
					charValues[i] = UnityEngine.Random.Range(0, 9).ToString()[0];
				}
				// Locked digits on the right stay as set, because the loop above only rewrites
				// indexes below charsToSet.
				text.text = new string(charValues);
				lastFakeStep = currentTime;
			}
			yield return null;
			currentTime = Time.time;
		}
		// Writes the final string after the loop, which also covers the break on the last lock.
		text.text = new string(charValues);
	}
}
}
