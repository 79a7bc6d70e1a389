using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorveRo.Network.Models;
using EvvaRel.Audio;
using EvvaRel.Framework;

/// <summary>
/// The sub view that holds the daily bonus wheel. MainView leaves the balances in its HUD as they
/// are while this sub view is the current one, so the wheel's win counts up on its own.
/// The spin was sent by TimedBonusManager.TryShowDaily before this view loaded: the wheel shows its
/// wedges, stops on the server's wedge when the player spins, claims the result and goes home.
/// </summary>
public class DailyBonusSubView : WheelBonusSubView
{
	private const float EXIT_DELAY = 4.0f;

	private DailyBonusSpin dailyBonusState;

	public override List<string> GetBundleDependencies()
	{
		List<string> dependencies = base.GetBundleDependencies();
		dependencies.AddRange(new List<string>() { "main", SlotsConfig.BUNDLE_DAILY_BONUS });
		return dependencies;
	}

	public override IEnumerator PrepareView()
	{
		dailyBonusState = TimedBonusManager.GetInstance().dailyBonusState;

		// The wheel loads its wedges, texts and flipper from the daily bonus bundle itself.
		wheelCore = new GameObject("DailyBonusCore").AddComponent<DailyBonusCore>();
		wheelCore.transform.parent = transform;
		// Spun as BonusPurchaseWheel spins the same wheel: backwards, so the flipper's pull-back
		// settles it on a notch.
		wheelCore.rampUpTime = 1.53f;
		wheelCore.rampUpTargetAngle = -87f;
		wheelCore.excessVelocityScale = 6f;
		wheelCore.wheelStopAnglePad = 720;

		yield return StartCoroutine(Base_WheelBonusSubView_PrepareView());
	}

	protected override IEnumerator BuildGameView()
	{
		// DailyBonusCore starts off-screen; the flipper it built beside it waits inactive until shown.
		wheelCore.transform.localPosition = Vector3.zero;
		GetComponentInChildren<WheelBonusFlipper>(true).gameObject.SetActive(true);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(SlotsConfig.BUNDLE_DAILY_BONUS, "Prefabs/CenterButton", delegate(GameObject prefab)
		{
			GameObject spinGO = CreateSpinButton(prefab, NinePointAnchor.Location.MiddleCenter, 0f, 0f);
			callAddGlowEffect(spinGO);
		});

		wheelCore.SetMaxWedgeColor(GetLargestValueIndex());
		List<Wedge> wedges = dailyBonusState.BonusWheel.Wedges;
		string[] values = new string[wedges.Count];
		for (int i = 0; i < wedges.Count; i++)
		{
			values[i] = NumberFormatter.FormatNumber(wedges[i].Value, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS);
		}
		yield return StartCoroutine(wheelCore.updateDisplayValues(values));
	}

	protected override void callAddGlowEffect(GameObject spinGO)
	{
		EffectsManager.GetInstance().AddGlowEffectToButton(spinGO, SlotsConfig.BUNDLE_DAILY_BONUS, "prefabs/effects/SpinButtonIdleEffect");
	}

	protected override string GameName()
	{
		return SlotsConfig.GAME_DAILY_BONUS;
	}

	/// <summary>The first wedge of the highest value.</summary>
	protected override int GetLargestValueIndex()
	{
		List<Wedge> wedges = dailyBonusState.BonusWheel.Wedges;
		int index = 0;
		for (int i = 1; i < wedges.Count; i++)
		{
			if (wedges[i].Value > wedges[index].Value)
			{
				index = i;
			}
		}
		return index;
	}

	protected override void SendSpinRequestToServer()
	{
		// The spin was sent by TimedBonusManager.TryShowDaily; its result is what the wheel shows.
	}

	public override void SpinButtonPressed()
	{
		// Ignored while the wheel turns and once the one spin of the day has been taken.
		if (wheelCore.IsSpinning() || !isReadyToSpin)
		{
			return;
		}

		isReadyToSpin = false;
		wheelCore.Spin();
		spinStartTime = Time.time;
		StartCoroutine(StopWheelAtIndex(dailyBonusState.BonusWheel.SelectedWedgeIndex, HandleWheelFinalize));

		base.SpinButtonPressed();
	}

	private void HandleWheelFinalize()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_dailybonus_widow_appear, 0.5f);

		DotNetMobileServer.GetInstance().DailyBonus_Claim((common) =>
		{
			TriggerCommonDtoEvents.TriggerAllEvents(common);
			TimedBonusManager.GetInstance().SetDailyBonus(dailyBonusState.NextDailyBonusWheelAt);

			// The doobers carry the win into the HUD's chip count.
			long claimId = ViewManager.GetInstance().GetMainView().AddChipClaim((long)dailyBonusState.BonusWheelResult.TotalBonus);
			EffectsManager.GetInstance().SpawnChipDoobersWithClaim(new Vector3[] { wheelCore.transform.position }, 5L, claimId);

			EventManager.OnDailyBonusComplete();
			StartCoroutine(coExitAfterDelay());
		});
	}

	/// <summary>A tap leaves once the win is claimed (see WheelBonusSubView.Update); without one it leaves by itself.</summary>
	private IEnumerator coExitAfterDelay()
	{
		isReadyToExit = true;
		yield return new WaitForSeconds(EXIT_DELAY);
		if (isReadyToExit)
		{
			Exit();
		}
	}

	protected override void Exit()
	{
		isReadyToExit = false;
		// Pop-ups held back while the wheel was up come out at home.
		EventManager.OnSuppressPopup(false);
		EventManager.OnTransitionToHome();
	}
}
