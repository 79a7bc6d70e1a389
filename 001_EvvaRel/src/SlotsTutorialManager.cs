/*
 * Drives the slot tutorial by dimming the screen around one control at a time (a shroud) and
 * pointing the player at it. Each loaded subview goes to CheckTutorialStates, which picks a step
 * from the stored step states and starts coWaitThenNudge. After an idle pause, the matching
 * coShroud coroutine finds its target object, loads an effect prefab from the "main" asset bundle
 * and calls ActivateShroud. Level-up, wager and gamble-button events set flags or step states and
 * start the bet-max, auto-spin and gamble shrouds outside that path. Step states persist through
 * the base class, so steps already recorded are skipped in later sessions.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

using DorveRo.Analytics;
using DorveRo.Segmentation;
using DorveRo.Meta.Gamble;
using DorveRo.Network;

public class SlotsTutorialManager : TutorialManager
{
	/// <summary>
	/// Only Collect, Spin, StripButton and Gamble are ever given a state in this class; Games and
	/// Excalibur are used only as analytics step names.
	/// </summary>
	public enum TutorialStep
	{
		Collect,
		Games,
		Excalibur,
		Spin,
		StripButton,
		Gamble
	};

	/// <summary>
	/// Set on every wager start and never cleared in this class; once true, coShroudSpinButton
	/// neither counts nor shows the spin shroud.
	/// </summary>
	protected bool spinBegun = false;

	/// <summary>
	/// Set by OnLevelUpStart when the new level unlocks a feature and cleared by OnWagerComplete,
	/// which starts the matching shroud after the spin ends.
	/// </summary>
	protected bool waitingToDisplayLineBetUnlock = false;
	protected bool waitingToDisplayAutospinUnlock = false;
	protected bool waitingToDisplayGambleGameUnlock = false;

	public SlotsTutorialManager() : base() {}

	public static SlotsTutorialManager GetInstance()
	{
		return Manager.GetInstance<SlotsTutorialManager, TutorialManager>(ref instance);
	}
		
	/// <summary>
	/// base.Initialize must run first because it creates the step-state cache that these handlers
	/// read through GetTutorialStepState.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();

		EventManager.LevelUpStart += OnLevelUpStart;
		EventManager.WagerComplete += OnWagerComplete;
		EventManager.WagerStart += OnWagerStart;
		GambleManager.GambleButtonShown += OnGambleButtonShown;
	}
		
	/// <summary>
	/// Picks at most one nudge for the loaded subview by its name. For a new player with Spin at 0,
	/// Home nudges toward the Games card, Games toward the Excalibur card, and Excalibur toward the
	/// spin button. Once Spin reaches 2, Home offers the hourly bonus if Collect is still 0 and a
	/// bonus can be awarded, and Excalibur moves on to the strip button if it is active.
	/// </summary>
	protected override void CheckTutorialStates(SubViewController subView)
	{
		if (!canShroud)
		{
			return;
		}

		string subviewName = subView.GetSubviewName();
		switch (subviewName)
		{
			case "Home":
			{
				if (GetTutorialStepState(TutorialStep.Collect) == 0 &&
					GetTutorialStepState(TutorialStep.Spin) >= 2 &&
					GetTutorialStepState(TutorialStep.Collect) == 0 &&
					CanAwardHourlyBonus())
				{
					// Availability is checked again after the idle wait because the bonus may have
					// been collected during it.
					StartCoroutine(coWaitThenNudge( () => {
						if (CanAwardHourlyBonus())
						{
							StartCoroutine(coShroudHourlyBonus(subView));
						}
					}));
				}
				else if (GetTutorialStepState(TutorialStep.Spin) == 0)
				{
					StartCoroutine(coWaitThenNudge( () => {
						StartCoroutine(coShroudHomeGameCard((HomeView)subView));
					}));
				}
			}
			break;

			case "Games":
			{
				if (GetTutorialStepState(TutorialStep.Spin) == 0)
				{
					StartCoroutine(coWaitThenNudge( () => {
						StartCoroutine(coShroudGameCard(subView));
					}));
				}
			}
			break;

			case "Excalibur":
			{
				// Spin is 0 or 1 here, so the spin shroud can appear on two visits before the
				// first wager ends it.
				if (GetTutorialStepState(TutorialStep.Spin) < 2)
				{
					StartCoroutine(coWaitThenNudge( () => {
						StartCoroutine(coShroudSpinButton((EvvaRel.Framework.SlotsSubView)subView));
					}));
				}
				else if (GetTutorialStepState(TutorialStep.StripButton) == 0 &&
					((EvvaRel.Framework.SlotsSubView)subView).StripButtonActive)
				{
					StartCoroutine(coWaitThenNudge( () => {
						StartCoroutine(coShroudStripButton((EvvaRel.Framework.SlotsSubView)subView));
					}));
				}
			}
			break;
		}
	}

	/// <summary>
	/// Layout shared by the Home and Games card shrouds: offset (0, 0, -25) and a 6x6 mask.
	/// </summary>
	protected Shroud.ShroudData GetMenuCardShroudData(GameObject targetObject)
	{
		return new Shroud.ShroudData
		{
			target = targetObject,
			offset = Vector3.back * 25f,
			scale = new Vector3(6f, 6f, 1f)
		};
	}

	/// <summary>
	/// Looks for the card titled "Games" on the current page, comparing case-insensitively and
	/// skipping null cards or cards without a HomeCardV2. If no card matches, CheckTutorialStates
	/// runs again, which restarts the idle wait and retries. Otherwise the Games step is logged and
	/// the card is shrouded with the card effect.
	/// </summary>
	protected IEnumerator coShroudHomeGameCard(HomeView subView)
	{
		string cardName = "Games";

		List<GameObject> cards = subView.GetActivePageCards();
		GameObject target = cards.FirstOrDefault(x => x != null && x.GetComponent<HomeCardV2>() != null && x.GetComponent<HomeCardV2>().GetTitle() != null && x.GetComponent<HomeCardV2>().GetTitle().ToLower() == cardName.ToLower());
		if (target == null)
		{
			CheckTutorialStates(subView);
			yield break;
		}

		LogAnalyticsTutorialStep(TutorialStep.Games);

		Shroud.ShroudData shroudData = GetMenuCardShroudData(target);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			bundleName: "main",
			assetPath: "prefabs/tutorial/TutorialCardEffect",
			(effectPrefab) =>
			{
				shroudData.effectPrefab = effectPrefab;
			}
		);

		ActivateShroud(shroudData);
	}

	/// <summary>
	/// Follows the same flow as the Home card, but looks for the "Excalibur" game card and retries
	/// only while actionTaken is false.
	/// </summary>
	protected IEnumerator coShroudGameCard(SubViewController subView)
	{
		string gameName = "Excalibur";

		List<GameObject> cards = ((CardSliderView)subView).GetActivePageCards();
		GameObject target = cards.FirstOrDefault(x => x.GetComponent<SlotsGameCard>() != null && x.GetComponent<SlotsGameCard>().GetGameName() != null && x.GetComponent<SlotsGameCard>().GetGameName().ToLower() == gameName.ToLower());
		if (target == null)
		{
			if (!actionTaken)
			{
				CheckTutorialStates(subView);
			}
			yield break;
		}

		LogAnalyticsTutorialStep(TutorialStep.Excalibur);

		Shroud.ShroudData shroudData = GetMenuCardShroudData(target);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			bundleName: "main",
			assetPath: "prefabs/tutorial/TutorialCardEffect",
			(effectPrefab) =>
			{
				shroudData.effectPrefab = effectPrefab;
			}
		);
		ActivateShroud(shroudData);
	}

	protected bool CanAwardHourlyBonus()
	{
		return ViewManager.GetInstance().GetMainView().GetHourlyBonus().gameObject.GetComponent<HourlyBonusTickerController>().CanAwardBonus();
	}

	protected Shroud.ShroudData GetHourlyBonusShroudData(GameObject targetObject)
	{
		return new Shroud.ShroudData
		{
			target = targetObject,
			offset = Vector3.back * 25f,
			scale = new Vector3(3f, 3f, 1f),
			effectOffset = new Vector3(-6.6f, 24.3f, -16f),
			effectRotation = new Vector3(0f, 20f, 0f)
		};
	}

	/// <summary>
	/// Sets Collect to 1 before showing, so Home does not offer this nudge again even if the player
	/// ignores it. The completion callback reruns CheckTutorialStates unless a subview change is
	/// under way. ActivateShroud also invokes that callback at once when a dialog blocks the
	/// shroud.
	/// </summary>
	protected IEnumerator coShroudHourlyBonus(SubViewController subView)
	{
		GameObject target = ViewManager.GetInstance().GetMainView().GetHourlyBonus().gameObject;
		if (target == null)
		{
			if (!actionTaken)
			{
				CheckTutorialStates(subView);
			}
			yield break;
		}

		SetTutorialStepState(TutorialStep.Collect, 1);
		LogAnalyticsTutorialStep(TutorialStep.Collect);

		Shroud.ShroudData shroudData = GetHourlyBonusShroudData(target);
		// The lambda assigns into the captured local, so ActivateShroud after the yield uses the
		// prefab the loader delivered.
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			bundleName: "main",
			assetPath: "prefabs/tutorial/TutorialBackEffect",
			(effectPrefab) =>
			{
				shroudData.effectPrefab = effectPrefab;
			}
		);

		ActivateShroud(shroudData, () => {
			if (!actionTaken)
			{
				CheckTutorialStates(subView);
			}
		});
	}

	protected Shroud.ShroudData GetStripButtonShroudData(GameObject targetObject)
	{
		return new Shroud.ShroudData
		{
			target = targetObject,
			offset = Vector3.back * 25f,
			scale = new Vector3(2.4f, 2.4f, 1f)
		};
	}

	/// <summary>
	/// Targets the strip button's child named "core" and sets StripButton to 1 before showing, so
	/// this nudge is offered once.
	/// </summary>
	protected IEnumerator coShroudStripButton(EvvaRel.Framework.SlotsSubView subView)
	{
		GameObject target = subView.GetStripButton().transform.Find("core").gameObject;
		if (target == null)
		{
			if (!actionTaken)
			{
				CheckTutorialStates(subView);
			}
			yield break;
		}

		SetTutorialStepState(TutorialStep.StripButton, 1);
		LogAnalyticsTutorialStep(TutorialStep.StripButton);

		Shroud.ShroudData shroudData = GetStripButtonShroudData(target);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			bundleName: "main",
			assetPath: "prefabs/tutorial/TutorialBackEffect",
			(effectPrefab) =>
			{
				shroudData.effectPrefab = effectPrefab;
			}
		);
		ActivateShroud(shroudData);
	}

	protected Shroud.ShroudData GetSpinButtonShroudData(GameObject targetObject)
	{
		return new Shroud.ShroudData
		{
			target = targetObject,
			offset = Vector3.back * 25f,
			scale = new Vector3(3.6f, 3.6f, 1f),
			effectOffset = new Vector3(-74.6f, 74.6f, 2.32f),
			effectRotation = new Vector3(0f, 0f, 350f)
		};
	}

	/// <summary>
	/// Logs the Spin step and then, unless OnWagerStart has already run, adds 1 to Spin and shows
	/// the spin shroud. For example, Spin goes from 0 to 1 on the first visit; if the player leaves
	/// without spinning, the next visit makes it 2 and CheckTutorialStates stops choosing this
	/// step.
	/// </summary>
	protected IEnumerator coShroudSpinButton(EvvaRel.Framework.SlotsSubView subView)
	{
		GameObject target = subView.spinButton.gameObject;
		if (target == null)
		{
			if (!actionTaken)
			{
				CheckTutorialStates(subView);
			}
			yield break;
		}

		LogAnalyticsTutorialStep(TutorialStep.Spin);

		if (!spinBegun)
		{
			SetTutorialStepState(TutorialStep.Spin, GetTutorialStepState(TutorialStep.Spin) + 1);
			LogAnalyticsTutorialStep(TutorialStep.Spin);

			Shroud.ShroudData shroudData = GetSpinButtonShroudData(target);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				bundleName: "main",
				assetPath: "prefabs/tutorial/TutorialSpinButtonEffect",
				(effectPrefab) =>
				{
					shroudData.effectPrefab = effectPrefab;
				}
			);
			ActivateShroud(shroudData);
		}
	}

	/// <summary>
	/// Also used by both auto-spin shrouds. Unlike the other layouts, it puts the effect on the
	/// tutorial UI layer at unit scale.
	/// </summary>
	protected Shroud.ShroudData GetBetMaxButtonShroudData(GameObject targetObject)
	{
		return new Shroud.ShroudData
		{
			target = targetObject,
			offset = Vector3.back * 25f,
			scale = new Vector3(2.5f, 2.5f, 1f),
			effectOffset = new Vector3(38.84f, 1.6f, 0f),
			effectRotation = new Vector3(0f, 0f, 339f),
			effectLayer = UILayer.TutorialLayer,
			effectScale = Vector3.one
		};
	}

	/// <summary>
	/// Started after the spin that follows a level-up unlocking line bets. Auto spins are stopped
	/// unless that spin leads into a bonus game; then the bet panel is unlocked and opened and
	/// given 0.25 s before its bet-max button is looked up.
	/// </summary>
	protected IEnumerator coShroudMaxBetButton()
	{
		EvvaRel.Framework.SlotsSubView subView = (EvvaRel.Framework.SlotsSubView)ViewManager.GetInstance().GetMainController().GetSubview();
		if (!subView.SpinCompleteHandler.willEnterBonusGame)
		{
			subView.CurrentSpinController.EndAutoSpins();
		}

		subView.GetPopsicle().Unlock();
		subView.OpenPopsicle();

		yield return new WaitForSeconds(0.25f);

		GameObject target = subView.GetPopsicle().GetBetMaxButton();
		if (target == null)
		{
			if (!actionTaken)
			{
				CheckTutorialStates(subView);
			}
			yield break;
		}

		Shroud.ShroudData shroudData = GetBetMaxButtonShroudData(target);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			bundleName: "main",
			assetPath: "prefabs/tutorial/TutorialBetMaxEffect",
			(effectPrefab) =>
			{
				shroudData.effectPrefab = effectPrefab;
			}
		);
		ActivateShroud(shroudData);
	}

	/// <summary>
	/// Mirrors coShroudMaxBetButton but targets the max auto-spin button; both can start from one
	/// wager if one level unlocks both features.
	/// </summary>
	protected IEnumerator coShroudAutoSpinButton()
	{
		EvvaRel.Framework.SlotsSubView subView = (EvvaRel.Framework.SlotsSubView)ViewManager.GetInstance().GetMainController().GetSubview();
		if (!subView.SpinCompleteHandler.willEnterBonusGame)
		{
			subView.CurrentSpinController.EndAutoSpins();
		}

		subView.GetPopsicle().Unlock();
		subView.OpenPopsicle();

		yield return new WaitForSeconds(0.25f);

		GameObject target = subView.GetPopsicle().GetMaxAutoSpinButton();
		if (target == null)
		{
			if (!actionTaken)
			{
				CheckTutorialStates(subView);
			}
			yield break;
		}

		Shroud.ShroudData shroudData = GetBetMaxButtonShroudData(target);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			bundleName: "main",
			assetPath: "prefabs/tutorial/TutorialBetMaxEffect",
			(effectPrefab) =>
			{
				shroudData.effectPrefab = effectPrefab;
			}
		);
		ActivateShroud(shroudData);
	}

	/// <summary>
	/// For callers that already hold the target: after 0.25 s it shrouds the target with the
	/// bet-max layout, or does nothing if the target is null.
	/// </summary>
	public IEnumerator coShroudAutoSpinButtonGE2(GameObject target)
	{
		yield return new WaitForSeconds(0.25f);
		if (target != null)
		{
			Shroud.ShroudData shroudData = GetBetMaxButtonShroudData(target);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				bundleName: "main",
				assetPath: "prefabs/tutorial/TutorialBetMaxEffect",
				(effectPrefab) =>
				{
					shroudData.effectPrefab = effectPrefab;
				}
			);
			ActivateShroud(shroudData);
		}
	}

	protected Shroud.ShroudData GetGambleButtonShroudData(GameObject targetObject)
	{
		return new Shroud.ShroudData
		{
			target = targetObject,
			offset = Vector3.back * 25f,
			scale = new Vector3(8f, 4f, 1f)
		};
	}

	/// <summary>
	/// Waits one frame after the button is announced before reading it from GambleManager. Gamble
	/// is set to 1 only when a shroud is attempted, which stops OnGambleButtonShown from starting
	/// this again. If the button reference is null, nothing changes and a later showing tries
	/// again.
	/// </summary>
	protected IEnumerator coShroudGambleButton()
	{
		yield return null;

		GambleButton gambleButton = GambleManager.GetInstance().gambleButton;
		if (gambleButton != null)
		{
			GameObject target = gambleButton.gameObject;
			if (target == null)
			{
				if (!actionTaken)
				{
					EvvaRel.Framework.SlotsSubView subView = (EvvaRel.Framework.SlotsSubView)ViewManager.GetInstance().GetMainController().GetSubview();
					CheckTutorialStates(subView);
				}
			}
			else
			{
				SetTutorialStepState(TutorialStep.Gamble, 1);
				ActivateShroud(GetGambleButtonShroudData(target));
			}
		}
	}

	/// <summary>
	/// Only records which unlocks the new level brings; OnWagerComplete starts the shrouds later.
	/// </summary>
	protected void OnLevelUpStart(int newLevel, decimal chipAmount, decimal loyaltyAmount)
	{
		if (GameManager.GetInstance().IsLineBetUnlockedAtLevel(newLevel))
		{
			waitingToDisplayLineBetUnlock = true;
		}
		if (GameManager.GetInstance().IsAutoSpinUnlockedAtLevel(newLevel))
		{
			waitingToDisplayAutospinUnlock = true;
		}
	}

	/// <summary>
	/// Each flag is cleared before its coroutine starts, so each unlock is shrouded once per
	/// level-up.
	/// </summary>
	protected void OnWagerComplete()
	{
		if (waitingToDisplayLineBetUnlock)
		{
			waitingToDisplayLineBetUnlock = false;
			
			StartCoroutine(coShroudMaxBetButton());
		}

		if (waitingToDisplayAutospinUnlock)
		{
			waitingToDisplayAutospinUnlock = false;
			StartCoroutine(coShroudAutoSpinButton());
		}
	}

	/// <summary>
	/// The first-spin analytics, the Facebook app event and the Leanplum event fire only while Spin
	/// is below 2. Setting Spin to 2 afterwards limits them to once per saved progress and ends the
	/// spin nudges.
	/// </summary>
	protected void OnWagerStart()
	{
		spinBegun = true;
		if (GetTutorialStepState(TutorialStep.Spin) < 2)
		{
			DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEvent(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.FirstSpin));
			FB.LogAppEvent("GameSpin");
			DorveRo.Analytics.Singleton<UniversalAnalyticsManager>.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.FirstSpinLeanplumLog), new Dictionary<string, string>{{"v",AnalyticsConfig.GetInstallDate()}});
			DorveRo.Segmentation.Singleton<LeanplumManager>.Instance.Track(LeanplumEventId.FirstSpin, new Dictionary<string, object>{
				{"timeSinceInstall", AnalyticsConfig.GetInstallDate()}
			});

			SetTutorialStepState(TutorialStep.Spin, 2);
		}
	}

	/// <summary>
	/// A shroud follows only while Gamble is still 0; coShroudGambleButton is where Gamble is set.
	/// </summary>
	protected void OnGambleButtonShown()
	{
		if (GetTutorialStepState(TutorialStep.Gamble) < 1)
		{
			StartCoroutine(coShroudGambleButton());
		}
	}
}
