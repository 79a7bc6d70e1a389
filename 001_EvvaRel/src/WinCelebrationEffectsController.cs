/*
 * Plays chip-win celebrations on screen: coin showers, bursts of flying doobers, explosion and
 * text popups, and a win window that shows the amount and a title chosen from the emission rate.
 * Each routine is a coroutine that first loads prefabs from the "main" asset bundle through
 * callbacks, then instantiates them around ScreenUtils' screen center and world size. Most of the
 * created objects are handed to the base class's clear list for later removal by coClearEffects.
 * The fields spawnSource and hasWaitThenSpawnDoober are shared by the quest, adventure and hourly
 * routines and by SpawnChipDoobers: a routine records the current subview and sets the flag, and
 * the later spawn is skipped if the subview has changed in the meantime. Windows opened by the
 * bonus routines subscribe a one-shot SubViewLoadedListener, so loading another subview clears
 * them shortly afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta;
using VIPPlatform = DorveRo.MyVegas.Mobile.Meta.VIPPlatform;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class WinCelebrationEffectsController : EffectsControllerBase
{
	protected const float COINS_Z_OFFSET = -5.0f;
	protected const float WINDOW_Z_OFFSET = -10.0f;
	protected const float DOOBER_COLLIDER_Z_OFFSET = -250.0f;

	/// <summary>
	/// Subview recorded when a delayed spawn is set up. It is compared with
	/// ScreenUtils.GetSubview() before doobers and showers are created, and it becomes the parent
	/// of the quest and adventure shower.
	/// </summary>
	protected Transform spawnSource;
	/// <summary>
	/// True between a routine that sets up a delayed spawn and the next SpawnChipDoobers call,
	/// which resets it. While it is true, that call spawns only if spawnSource is still the current
	/// subview.
	/// </summary>
	protected bool hasWaitThenSpawnDoober = false;

	/// <summary>
	/// shower and colliderObject first hold the loaded prefab. The quest and adventure routines
	/// then overwrite them with the instance and destroy them at the end.
	/// </summary>
	protected GameObject shower;
	protected GameObject colliderObject;
	protected GameObject colliderObj;
	/// <summary>
	/// Prefabs are cached after the first load, so later celebrations skip the bundle request;
	/// instances are still created on every call.
	/// </summary>
	protected GameObject colliderPrefab;
	protected GameObject coins;
	protected GameObject coinsPrefab;
	protected GameObject window;
	protected GameObject windowPrefab;

	protected System.Collections.Generic.Queue<GameObject> epicWinObjects = new System.Collections.Generic.Queue<GameObject>();

	#region common
	/// <summary>
	/// Waits, queues the given objects on the base clear list, then runs the base clearing
	/// coroutine and waits for it to finish.
	/// </summary>
	protected IEnumerator coWaitAndClear(float waitTime, GameObject[] gos)
	{
		yield return new WaitForSeconds(waitTime);

		foreach (GameObject o in gos)
			AddObjToClearList(o);

		yield return StartCoroutine(coClearEffects());
	}

	protected IEnumerator coWinShowText(GameObject text)
	{
		// Starts from zero scale so the text grows to full size over 0.3 s; coWinHideText reverses
		// this back to zero.
		text.transform.localScale = Vector3.zero;
		yield return text.transform.scaleTo(.3f, Vector3.one).waitForCompletion();
	}

	protected IEnumerator coWinHideText(GameObject text)
	{
		yield return text.transform.scaleTo(.3f, Vector3.zero).waitForCompletion();
	}

	/// <summary>
	/// Int64.MinValue is the "no claim" default used for claim ids throughout this class. In that
	/// case the chip display is only refreshed; otherwise the id is passed to OnClaimChips.
	/// </summary>
	protected void UpdateDisplayOrClaim(long value, long claimId)
	{
		if (claimId == Int64.MinValue)
		{
			EventManager.OnUpdateChipDisplay(true, true);
		}
		else
		{
			EventManager.OnClaimChips(claimId, false);
		}
	}

	/// <summary>
	/// Virtual entry point: a subclass can override it and still reach this class's behaviour
	/// through the separately named Base_ method.
	/// </summary>
	protected virtual IEnumerator coCreateSharedElementsForWinCelebrations(bool isForTransitions)
	{
		yield return StartCoroutine(Base_WinCelebrationEffectsController_coCreateSharedElementsForWinCelebrations(isForTransitions));
	}

	protected IEnumerator Base_WinCelebrationEffectsController_coCreateSharedElementsForWinCelebrations(bool isForTransitions)
	{
		// Lazy load: only the first call waits on the bundle, and the yield guarantees
		// colliderPrefab is set before the Instantiate below.
		if (colliderPrefab == null)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"main",
				"prefabs/widgets/Doober_Collider",
				delegate(GameObject prefab)
				{
					this.colliderPrefab = prefab;
				}
			);
		}

		colliderObj = GameObject.Instantiate(colliderPrefab);
		// Placed 80 units below the bottom edge of the visible world (center y minus half the
		// world height), at z 75.
		colliderObj.transform.position = new Vector3(
			                                 ScreenUtils.ScreenCenterPosition.x,
			                                 ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * 0.5f - 80.0f,
			                                 75f);
		// For transitions the collider stays off the clear list, so clearing effects leaves it in
		// place.
		if (!isForTransitions)
		{
			AddObjToClearList(colliderObj);
		}
	}

	#endregion

	#region Create celebration

	/// <summary>
	/// Fire-and-forget wrapper. It passes forTransition true, so these doobers and sparkles go on
	/// the clear list.
	/// </summary>
	protected void CreateWinDooberEffect(float timeWaitOnstart, Vector3 worldPos, float numOfParticles, long claimId = Int64.MinValue)
	{
		StartCoroutine(coCreateWinDooberEffect(timeWaitOnstart, worldPos, numOfParticles, true, claimId));
	}

	protected IEnumerator coCreateWinDooberEffect(float timeWaitOnstart, Vector3 worldPos, float numOfParticles, bool forTransition, long claimId = Int64.MinValue)
	{
		// Both prefabs are fetched in one request and indexed in list order: prefabs[0] is the
		// starting burst and prefabs[1] is the returning doobers.
		yield return AssetBundleManager.GetAssetsFromBundle<GameObject>(
			"main",
			new List<string> {"prefabs/widgets/Doober_Starting_Burst", "prefabs/widgets/Doobers_Return"},
			delegate(System.Collections.Generic.List<GameObject> prefabs)
		{
			//create sparkles
			GameObject sparkles = GameObject.Instantiate(prefabs[0]);

			sparkles.transform.position = worldPos;
			sparkles.transform.parent = ScreenUtils.GetSubview();
			// Includes inactive children. Every burst particle system gets the same start delay,
			// so the sparkles appear when the doobers start.
			ParticleSystem[] particleSystems = sparkles.GetComponentsInChildren<ParticleSystem>(true);

			foreach (var ps in particleSystems)
			{
				ps.startDelay = timeWaitOnstart;
				ps.Play();
			}

			//create doobers
			GameObject doobers = GameObject.Instantiate(prefabs[1]);
			doobers.transform.position = worldPos;

			// The doober script receives the claim id, the particle count and the same start delay
			// as the sparkles.
			var dooberController = doobers.GetComponent<DooberFlyAnimationScriptBase>();

			dooberController.setClaimId(claimId);

			if (dooberController != null)
			{
				dooberController.SetNumberOfParticles(numOfParticles);
				dooberController.TimeWaitOnStart = timeWaitOnstart;
			}

			// Transition effects stay unparented and are queued for clearing. Otherwise the
			// doobers are parented to the current subview; the sparkles are parented to it in both
			// cases.
			if (forTransition)
			{
				AddObjToClearList(doobers);
				AddObjToClearList(sparkles);
			}
			else
			{
				doobers.transform.parent = ScreenUtils.GetSubview();
			}

		}
		);
	}

	/// <summary>
	/// Loads both prefabs lazily and starts a coin shower whose emission rate also picks the win
	/// tier. It then spawns doober bursts that split the shower's total coin count and shows the
	/// win window. Example: rate 40 gives one burst with all the coins and the title "BIG WIN!";
	/// rate 100 gives two bursts with half the coins each and the title "HUGE WIN!".
	/// </summary>
	protected IEnumerator coSpawnCelebrationCoins(float rate, long chipWin, bool forTransition = false, float yOffset = 0, string title = "", long claimID = Int64.MinValue)
	{
		// Normal win window as background
		if (coinsPrefab == null)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"main",
				"prefabs/widgets/Win_Celebration_Normal",
				delegate(GameObject prefab)
			{
				this.coinsPrefab = prefab;
			}
			);
		}

		if (windowPrefab == null)
		{
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"main",
				"prefabs/widgets/WinCelebrationWindow",
				delegate(GameObject prefab)
				{
					this.windowPrefab = prefab;
				}
			);
		}

		// Both prefabs are guaranteed loaded here because the two waits above have completed.
		coins = GameObject.Instantiate(coinsPrefab);
		ParticleEmitControllerScript coinsScript = coins.AddComponent<ParticleEmitControllerScript>();

		coins.transform.position = new Vector3(
			ScreenUtils.ScreenCenterPosition.x,
			ScreenUtils.ScreenCenterPosition.y,
			320f);

		coinsScript.SetEmissionRate(rate);

		//record the ID of the claim just in case the user tries to logout while the effect is still happening.
		//Normal/Big win
		if (rate < 50f)
		{
			// Rate below 50: a single burst holding all the coins near the bottom center, delayed
			// 3 s.
			CreateWinDooberEffect(3,
				new Vector3(ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * .45f,
					886f),
				coinsScript.GetTotalNumberOfCoins(),
				claimID);
		}
		//HugeWin
		else if (rate < 150f)
		{
			// Rate from 50 up to but not including 150: two bursts at center minus and plus 0.2
			// world width (i=0 left, i=1 right), each with half the coins.
			for (int i = 0; i < 2; i++)
			{
				CreateWinDooberEffect(3,
					new Vector3(ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth * 0.2f + i * ScreenUtils.WorldWidth * 0.4f,
						ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * .45f,
						886f),
					coinsScript.GetTotalNumberOfCoins() * 0.5f,
					claimID);
			}
		}
		//Epic big windows
		else
		{
			// The epic tier enlarges the coins and then adds three bursts of a third each. Inside
			// the loop, i=1 gives a 3.0 s delay at center x and i=2 gives a 2.3 s delay at center
			// plus 0.25 world width. The extra burst sits at center minus 0.32 world width with a
			// 3.7 s delay.
			coinsScript.SetSize(110f);

			for (int i = 1; i < 3; i++)
			{
				CreateWinDooberEffect(3.7f - 0.7f * i,
					new Vector3(ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth * 0.25f + i * ScreenUtils.WorldWidth * 0.25f,
						ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * .45f,
						886f),
					coinsScript.GetTotalNumberOfCoins() * 0.3333f,
					claimID);
			}

			//one extra shower on the farest left
			CreateWinDooberEffect(3.7f,
				new Vector3(ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth * 0.32f,
					ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * .45f,
					886f),
				coinsScript.GetTotalNumberOfCoins() * 0.3333f,
				claimID);
		}

		// The shower is queued for clearing before the window is created.
		AddObjToClearList(coins);

		//window will be shown on top of background
		window = GameObject.Instantiate(windowPrefab);
		window.name = "WinCelebrationWindow";
		window.transform.position = new Vector3(
			ScreenUtils.ScreenCenterPosition.x,
			ScreenUtils.ScreenCenterPosition.y + yOffset,
			320f);

		// Lifetime is 15 s only when the rate is above 150; otherwise it is 9 s.
		EffectsControllerScriptBase windowLifeController = window.AddComponent<EffectsControllerScriptBase>();
		if (rate > 150f)
		{
			windowLifeController.LifeTime = 15.0f;
		}
		else
		{
			windowLifeController.LifeTime = 9.0f;
		}
		// Amount and title are set only when the window prefab carries
		// WinCelebrationWindowController; the window is queued for clearing either way.
		WinCelebrationWindowController windowController = window.GetComponent<WinCelebrationWindowController>();
		if (windowController != null)
		{
			// Title rules: transitions get "BONUS WIN!"; otherwise rates below 30 get "YOU WIN!",
			// below 100 "BIG WIN!", and anything higher "HUGE WIN!". A non-empty title argument
			// replaces any of these.
			windowController.TotalWin = chipWin;

			if (forTransition)
				windowController.Title = "BONUS WIN!";
			else
			{
				if (rate < 30f)
					windowController.Title = "YOU WIN!";
				else if (rate < 50f)
					windowController.Title = "BIG WIN!";
				else if (rate < 100f)
					windowController.Title = "BIG WIN!";
				else
					windowController.Title = "HUGE WIN!";
			}

			if (title != string.Empty)
			{
				windowController.Title = title;
			}
		}

		AddObjToClearList(window);
	}

	/// <summary>
	/// Fast bonus: anchors an explosion at screen center, shows a short-lived window with the
	/// amount and unit, refreshes the chip display, and removes the explosion after duration
	/// seconds.
	/// </summary>
	protected IEnumerator coSpawnFastBonusCelebrationCoins(long chipWin, string winUnit, float duration = 1.5f)
	{
		GameObject explosion = null;

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/HourlyBonusChipExplosion",
			delegate(GameObject go)
			{
				explosion = go;
			}
		);

		// explosion first holds the loaded prefab. It is replaced here by the anchored instance,
		// which the listener lambda below then captures.
		explosion = ViewManager.GetInstance().GetCurrentViewController()
			.InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/FastWinCelebrationWindow",
			delegate(GameObject prefab)
			{
				GameObject window = GameObject.Instantiate(prefab);

				window.name = "WinCelebrationWindow";
				window.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y,
					315f);

				EffectsControllerScriptBase windowLifeController = window.AddComponent<EffectsControllerScriptBase>();

				// The window's lifetime equals duration, the same as the wait before the explosion
				// is removed at the end.
				windowLifeController.LifeTime = duration;

				FastWinCelebrationWindowController fastWinCelebrationController = window.GetComponent<FastWinCelebrationWindowController>();
				fastWinCelebrationController.TotalWin = chipWin;
				fastWinCelebrationController.Title = string.Empty;
				fastWinCelebrationController.Unit = winUnit;

				//For restricting to show only the current subview's timer
				var listner = new SubViewLoadedListener(window, explosion, (window_, explosion_) =>
				{
					StartCoroutine(coWaitAndClear(0.8f, new GameObject[] { window_, explosion_ }));
				});

				EventManager.SubViewLoaded += listner.OnSubViewLoaded;
				
				AddObjToClearList(window);
			}
			);

		// The chip display is refreshed as soon as the window exists, not after the animation
		// finishes.
		EventManager.OnUpdateChipDisplay(true, true);

		yield return new WaitForSeconds(duration);
		// Unity's overloaded null check is false for an object already destroyed, so an explosion
		// cleared by the listener is skipped here.
		if (explosion != null)
			GameObject.Destroy(explosion);
	}

	/// <summary>
	/// Bonus celebration: a coin shower at a fixed rate of 75 with two edge bursts, then a window
	/// whose prefab depends on whether a unit is given.
	/// </summary>
	protected IEnumerator coSpawnBonusCelebrationCoins(long chipWin, string winTitle, string winUnit, string npTitle = "",
		string winAsset = "prefabs/widgets/Win_Celebration_Normal"
	)
	{
		// Set by the first callback so that the listener created in the second callback can also
		// clear the shower.
		GameObject coins1 = null;

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			winAsset,
			delegate(GameObject prefab)
			{
				GameObject coins = GameObject.Instantiate(prefab);

				coins1 = coins;

				if (coins != null)
				{
					ParticleEmitControllerScript coinsScript = coins.AddComponent<ParticleEmitControllerScript>();

					coins.transform.position = new Vector3(
						ScreenUtils.ScreenCenterPosition.x,
						ScreenUtils.ScreenCenterPosition.y,
						320f);

					// Rate 75 falls in the two-burst band of coSpawnCelebrationCoins. Here the two
					// bursts are started directly, with a 2 s delay and forTransition true, so
					// they are cleared with the other effects.
					coinsScript.SetEmissionRate(75);

					//two extra showers on the edge
					for (int i = 0; i < 2; i++)
					{
						StartCoroutine(coCreateWinDooberEffect(2,
							new Vector3(ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth * 0.2f + i * ScreenUtils.WorldWidth * 0.4f,
								ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * .45f,
								886f),
							coinsScript.GetTotalNumberOfCoins() * 0.5f,
							true));
					}

					AddObjToClearList(coins);
				}
			}
		);

		// A null or empty unit selects the plain win window; otherwise the bonus window is used.
		yield return AssetBundleManager.GetAssetFromBundle(
			"main",
			String.IsNullOrEmpty(winUnit) ? "prefabs/widgets/WinCelebrationWindow" : "prefabs/widgets/BonusCelebrationWindow",
			(GameObject prefab) =>
			{
				GameObject window = GameObject.Instantiate(prefab);
				window.name = "WinCelebrationWindow";
				window.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y,
					315f);

				EffectsControllerScriptBase windowLifeController = window.AddComponent<EffectsControllerScriptBase>();
				windowLifeController.LifeTime = 9.0f;

				WinCelebrationWindowController windowController = window.GetComponent<WinCelebrationWindowController>();
				windowController.TotalWin = chipWin;
				windowController.Title = winTitle;
				windowController.Unit = winUnit;

				// NPTitle is replaced only when a non-empty npTitle is supplied.
				if (!string.IsNullOrEmpty(npTitle))
				{
					windowController.NPTitle = npTitle;
				}

				//For restricting to show only the current subview's timer
				var listner = new SubViewLoadedListener(window, coins1, (window_, coins1_) =>
				{
					StartCoroutine(coWaitAndClear(0.2f, new GameObject[] { window_, coins1_ }));
				});

				EventManager.SubViewLoaded += listner.OnSubViewLoaded;
				
				AddObjToClearList(window);
			}
		);
	}

	/// <summary>
	/// Null falls back to the current subview.
	/// </summary>
	public void SetSpawnSource(Transform source = null)
	{
		if (source == null)
		{
			source = ScreenUtils.GetSubview();
		}

		spawnSource = source;
	}

	/// <summary>
	/// Spawns one burst per position with the given amount and no delay. While a delayed spawn is
	/// pending, it spawns only if spawnSource is still the current subview. The flag is cleared
	/// whether or not anything was spawned, so the check applies to a single call.
	/// </summary>
	public void SpawnChipDoobers(Vector3[] positions, long amount, long claimId = Int64.MinValue)
	{
		if (!hasWaitThenSpawnDoober || spawnSource == ScreenUtils.GetSubview())
		{
			for (int i = 0; i < positions.Length; i++)
			{
				// Int32.MinValue selects the overload's default claim id (Int64.MinValue); any
				// other value is passed on as given.
				if (claimId == Int32.MinValue)
					CreateWinDooberEffect(0, positions[i], amount);
				else
					CreateWinDooberEffect(0, positions[i], amount, claimId);
			}
		}

		hasWaitThenSpawnDoober = false;
	}

	public void SpawnFastBonusCelebrationCoins(long chipWin, string winUnit, float duration)
	{
		StartCoroutine(coSpawnFastBonusCelebrationCoins(chipWin, winUnit, duration));
	}

	public void SpawnBonusCelebrationCoins(long chipWin, string winTitle, string winUnit, string npTitle = "")
	{
		StartCoroutine(coSpawnBonusCelebrationCoins(chipWin, winTitle, winUnit, npTitle));
	}

	/// <summary>
	/// alternateAsset is used as the coin-shower prefab path in place of the default normal-win
	/// prefab.
	/// </summary>
	public void SpawnBonusCelebrationCoinsAlternateAsset(long chipWin, string winTitle, string winUnit, string npTitle = "",
		string alternateAsset = "")
	{
		StartCoroutine(coSpawnBonusCelebrationCoins(chipWin, winTitle, winUnit, npTitle, alternateAsset));
	}

	#endregion

	#region WinCelebrationPlayer

	/// <summary>
	/// Optionally plays the sound, then shows the explosion and bonus text anchored at center. The
	/// text scales in, holds for playLength seconds and scales out, after which both objects are
	/// destroyed.
	/// </summary>
	public IEnumerator coShowHourlyBonusText(long bonusValue, long vipValue, bool playSFX = true, float playLength = 1f)
	{
		if (playSFX)
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_hourly_bonus_chip_win);

		GameObject explosion = null;
		GameObject text = null;

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/HourlyBonusChipExplosion",
			delegate(GameObject go)
			{
				explosion = go;
			}
		);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/HourlyBonusChipWin",
			delegate(GameObject go)
			{
				text = go;
			}
		);

		explosion = ViewManager.GetInstance().GetCurrentViewController().InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter);
		text = ViewManager.GetInstance().GetCurrentViewController().InstantiateAndAnchorPrefab(text, NinePointAnchor.Location.MiddleCenter);

		tk2dTextMesh tm = text.transform.FindChild("BonusChipWin").GetComponent<tk2dTextMesh>();
		// Short number format with the same argument 2 that the VIP value uses.
		tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(bonusValue, NumberFormatter.FORMATTING.SHORT, 2));

		Transform VIPContainer = text.transform.FindChild("BonusVIPWin");
		// The VIP row is shown only for values of at least 1. The VIP component is initialised
		// with the player's status only when meta controllers exist and VIP is enabled.
		if (vipValue >= 1.0f)
		{
			VIPContainer.gameObject.SetActive(true);
			tk2dTextMesh tmVIP = VIPContainer.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(tmVIP, NumberFormatter.FormatNumber(vipValue, NumberFormatter.FORMATTING.SHORT, 2));

			SlotsMetaControllers metaControllers = SlotsMetaControllers.GetInstance();

			if (metaControllers != null && metaControllers.VIPIsEnabled)
			{
				if (text.GetComponent<VIPPlatform.VIPComponent>() != null)
				{
					text.GetComponent<VIPPlatform.VIPComponent>().Init(metaControllers.VIP.Status);
				}
			}
		}
		else
		{
			VIPContainer.gameObject.SetActive(false);
		}

		yield return StartCoroutine(coWinShowText(text));
		yield return new WaitForSeconds(playLength);
		yield return StartCoroutine(coWinHideText(text));

		GameObject.Destroy(explosion);
		GameObject.Destroy(text);
	}

	/// <summary>
	/// Sets spawnSource and the flag just before SpawnChipDoobers. Five doobers then spawn near the
	/// bottom right (center plus 0.4 world width) as long as the subview has not changed.
	/// </summary>
	public IEnumerator coCreateHourlyDoobers()
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_hourly_bonus_chip_win);

		yield return new WaitForSeconds(0.01f); // give the initial burst of particles a chance to clear
		spawnSource = ScreenUtils.GetSubview();
		hasWaitThenSpawnDoober = true;

		SpawnChipDoobers(
			new[]
			{
				new Vector3(
					ScreenUtils.ScreenCenterPosition.x + ScreenUtils.WorldWidth * 0.4f,
					ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * 0.45f,
					886f)
			},
			5);

		// Yields one more frame after the spawn call.
		yield return null;
	}

	#endregion

	#region questWin

	/// <summary>
	/// Timeline: load four prefabs, then show the explosion and amount text. After 0.5 s it adds
	/// the collider and shower if the subview is unchanged, and 2 s later it spawns two doober
	/// bursts. It then hides the text, waits 0.6 s, destroys everything and runs the big-win rating
	/// check.
	/// </summary>
	public virtual IEnumerator ShowAdventureWin(long questWin, long claimId = Int64.MinValue)
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_big);

		GameObject explosion = null;
		GameObject text = null;

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/ChipExplosionHuge",
			delegate(GameObject go)
		{
			explosion = go;
		}
		);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/ChipWinHuge",
			delegate(GameObject go)
		{
			text = go;
		}
		);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/ChipWinWaterfall",
			delegate(GameObject prefab)
			{
				shower = prefab;
			}
		);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/Doober_Collider",
			delegate(GameObject prefab)
			{
				colliderObject = prefab;
			}
		);

		explosion = ViewManager.GetInstance().GetCurrentViewController().InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter);
		// The text is anchored like the explosion but offset by -90 in z.
		text = ViewManager.GetInstance().GetCurrentViewController().InstantiateAndAnchorPrefab(text, NinePointAnchor.Location.MiddleCenter, new Vector3(0.0f, 0.0f, -90.0f));

		tk2dTextMesh tm = GameObjectUtils.GetChildGameObjectByName(text, "ChipWinAmount").GetComponent<tk2dTextMesh>();

		// The amount text is tinted with the default chip color from the config.
		tm.color = ConfigManager.Config.GetDefaultChipColor();

		tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(questWin, NumberFormatter.FORMATTING.SHORT, 2));

		// Not awaited: the text scales in while the timers below run.
		StartCoroutine(coWinShowText(text));

		// Records the subview and arms the flag; both the shower check and SpawnChipDoobers later
		// compare against it.
		spawnSource = ScreenUtils.GetSubview();
		hasWaitThenSpawnDoober = true;

		yield return new WaitForSeconds(.5f);

		// If the player moves to another subview during the 0.5 s wait, no collider or shower is
		// created.
		if (spawnSource == ScreenUtils.GetSubview())
		{
			// The collider sits 80 units below the bottom edge, like the shared collider. The
			// shower is placed at center with emission 75 and parented to the recorded subview.
			colliderObject = GameObject.Instantiate(colliderObject);
			colliderObject.transform.position = new Vector3(
				ScreenUtils.ScreenCenterPosition.x,
				ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * 0.5f - 80f,
				75f);

			shower = GameObject.Instantiate(shower);
			ParticleEmitControllerScript coinsScript = shower.AddComponent<ParticleEmitControllerScript>();

			shower.transform.position = new Vector3(
				ScreenUtils.ScreenCenterPosition.x,
				ScreenUtils.ScreenCenterPosition.y,
				320f);

			coinsScript.SetEmissionRate(75);

			shower.transform.parent = spawnSource;
		}

		yield return new WaitForSeconds(2f);

		// Two bursts at center minus and plus 0.2 world width with amount 10; Int32.MinValue takes
		// the no-claim path.
		SpawnChipDoobers(
			new[]
			{
				new Vector3(
					ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth * 0.2f,
					ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * 0.45f,
					886f),
				new Vector3(
					ScreenUtils.ScreenCenterPosition.x + ScreenUtils.WorldWidth * 0.2f,
					ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * 0.45f,
					886f)
			},
			10, Int32.MinValue);

		yield return StartCoroutine(coWinHideText(text));
		yield return new WaitForSeconds(.6f);

		GameObject.Destroy(text);
		GameObject.Destroy(explosion);
		GameObject.Destroy(shower);
		GameObject.Destroy(colliderObject);

		// The rating dialog check runs only after every effect object has been destroyed.
		yield return StartCoroutine(RatingManager.GetInstance().Check2ShowRatingDialog(RatingManager.WinningEnum.BigWin, 0f));
	}

	/// <summary>
	/// Same sequence as ShowAdventureWin, with the same prefabs, timings, subview gating and rating
	/// check.
	/// </summary>
	public virtual IEnumerator coShowQuestWin(long questWin, long claimId = Int64.MinValue)
	{
		SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_big);

		GameObject explosion = null;
		GameObject text = null;

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/ChipExplosionHuge",
			delegate(GameObject go)
		{
			explosion = go;
		}
		);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/ChipWinHuge",
			delegate(GameObject go)
		{
			text = go;
		}
		);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/ChipWinWaterfall",
			delegate(GameObject prefab)
			{
				shower = prefab;
			}
		);

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main",
			"prefabs/widgets/Doober_Collider",
			delegate(GameObject prefab)
			{
				colliderObject = prefab;
			}
		);

		explosion = ViewManager.GetInstance().GetCurrentViewController().InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter);
		text = ViewManager.GetInstance().GetCurrentViewController().InstantiateAndAnchorPrefab(text, NinePointAnchor.Location.MiddleCenter, new Vector3(0.0f, 0.0f, -90.0f));

		tk2dTextMesh tm = GameObjectUtils.GetChildGameObjectByName(text, "ChipWinAmount").GetComponent<tk2dTextMesh>();

		tm.color = ConfigManager.Config.GetDefaultChipColor();

		tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(questWin, NumberFormatter.FORMATTING.SHORT, 2));

		StartCoroutine(coWinShowText(text));

		spawnSource = ScreenUtils.GetSubview();
		hasWaitThenSpawnDoober = true;

		yield return new WaitForSeconds(.5f);

		// Shower and collider are created only when the subview recorded before the 0.5 s wait is
		// still current.
		if (spawnSource == ScreenUtils.GetSubview())
		{
			colliderObject = GameObject.Instantiate(colliderObject);
			colliderObject.transform.position = new Vector3(
				ScreenUtils.ScreenCenterPosition.x,
				ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * 0.5f - 80f,
				75f);

			shower = GameObject.Instantiate(shower);
			ParticleEmitControllerScript coinsScript = shower.AddComponent<ParticleEmitControllerScript>();

			shower.transform.position = new Vector3(
				ScreenUtils.ScreenCenterPosition.x,
				ScreenUtils.ScreenCenterPosition.y,
				320f);

			coinsScript.SetEmissionRate(75);

			shower.transform.parent = spawnSource;
		}

		yield return new WaitForSeconds(2f);

		SpawnChipDoobers(
			new[]
			{
				new Vector3(
					ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth * 0.2f,
					ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * 0.45f,
					886f),
				new Vector3(
					ScreenUtils.ScreenCenterPosition.x + ScreenUtils.WorldWidth * 0.2f,
					ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight * 0.45f,
					886f)
			},
			10, Int32.MinValue);

		yield return StartCoroutine(coWinHideText(text));
		yield return new WaitForSeconds(.6f);

		GameObject.Destroy(text);
		GameObject.Destroy(explosion);
		GameObject.Destroy(shower);
		GameObject.Destroy(colliderObject);

		yield return StartCoroutine(RatingManager.GetInstance().Check2ShowRatingDialog(RatingManager.WinningEnum.BigWin, 0f));
	}

	#endregion

	/// <summary>
	/// Holds two objects and a callback so that a SubViewLoaded handler can act on them. In the
	/// fast-bonus path the second object is the explosion, not coins.
	/// </summary>
	protected class SubViewLoadedListener
	{
		private readonly GameObject Window;
		private readonly GameObject Coins1;

		private Action<GameObject, GameObject> OnSubViewLoadedAction;

		public SubViewLoadedListener(GameObject window, GameObject coins1, Action<GameObject, GameObject> onSubViewLoaded)
		{
			this.Coins1 = coins1;
			this.OnSubViewLoadedAction = onSubViewLoaded;
			this.Window = window;
		}

		public void OnSubViewLoaded(SubViewController subView)
		{
			// Unsubscribes before invoking, so the callback runs at most once per listener.
			EventManager.SubViewLoaded -= OnSubViewLoaded;
			OnSubViewLoadedAction(Window, Coins1);
		}
	}
}
