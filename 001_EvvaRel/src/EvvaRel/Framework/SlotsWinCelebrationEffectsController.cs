/*
 * Runs slot-win celebrations in Unity. Each tiered Show coroutine loads prefabs from the "main"
 * asset bundle and anchors an explosion and a chip-amount text at screen centre. It then runs the
 * inherited count-up, spawns chip doobers, waits, destroys what it made, offers a rating dialog
 * and records a WIN event. The larger tiers also build a coin waterfall and a doober collider, but
 * only if the subview captured in spawnSource is still current after a half-second wait. Objects
 * registered with AddObjToClearList, and epic objects queued in epicWinObjects, are removed by
 * coClearEffects. The gamble button is anchored to the win text, so a triggered gamble keeps that
 * text alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Framework
{
	/// <summary>
	/// For controlling win celebrations.
	/// </summary>
	public class SlotsWinCelebrationEffectsController : WinCelebrationEffectsController
	{
		protected const float BLOCKING_PANEL_Z_OFFSET = 0f;
		protected const float FIREWORKS_Z_OFFSET = -20.0f;
		/// <summary>
		/// Local offset of the gamble button from the win text it is anchored to, passed to
		/// SetGambleButtonAnchor in CheckGambleTrigger.
		/// </summary>
		protected const float GAMBLE_BUTTON_X_POS = 0f;
		protected const float GAMBLE_BUTTON_Y_POS = -400f;
		protected const float GAMBLE_BUTTON_Z_POS = 1f;
		/// <summary>
		/// Added to each caller's effectOffset for the win text, so the text sits 200 units lower
		/// in z than the explosion anchored at the same screen point.
		/// </summary>
		protected static Vector3 CHIP_WIN_TEXT_OFFSET = new Vector3(0, 0, -200f);

		/// <summary>
		/// Holds the epic fireworks prefab after loading, then is overwritten by the instance
		/// anchored from it; that instance is queued in epicWinObjects.
		/// </summary>
		protected GameObject fireworks = null;
		protected GameObject explosions = null;
		/// <summary>
		/// Cached after the first load in coCreateSharedElementsForWinCelebrations so later
		/// celebrations skip the bundle request; explosions holds only the most recent instance.
		/// </summary>
		protected GameObject explosionsPrefab = null;

		/// <summary>
		/// Name used for the gamble trigger check and the WIN tracking payload. A SlotsSubView
		/// supplies its own GameName, except that "Generic" is swapped for GameManager's GameID. A
		/// GameEngine2 GenericView uses GE2GameManager's GameName. Any other subview yields an
		/// empty string.
		/// </summary>
		protected string GetGameName()
		{
			string gameName = string.Empty;
			if (ViewManager.GetInstance().GetMainController().GetSubview() is SlotsSubView)
			{
				gameName = (ViewManager.GetInstance().GetMainController().GetSubview() as SlotsSubView).GameName();
				// Both sides are lowercased, so "GENERIC" or "generic" also match and get replaced
				// by the game ID.
				if (gameName.ToLower() == "Generic".ToLower())
				{
					gameName = GameManager.GetInstance().GameID;
				}
			}
			else if (ViewManager.GetInstance().GetMainController().GetSubview() is GameEngine2.GenericView)
			{
				gameName = GameEngine2.GE2GameManager.GetInstance().GameName;
			}
			return gameName;
		}

		/// <summary>
		/// Waits for the base class's shared elements to finish, then adds a large chip explosion
		/// at screen centre at z 320. Because the base runs first, anything it builds exists before
		/// the explosion appears.
		/// </summary>
		protected override IEnumerator coCreateSharedElementsForWinCelebrations(bool isForTransitions)
		{
			//create the parent's shared elements first
			yield return StartCoroutine(Base_WinCelebrationEffectsController_coCreateSharedElementsForWinCelebrations(isForTransitions));

			// Only the first call loads from the bundle; later calls reuse the cached prefab.
			if (explosionsPrefab == null)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", 
					"prefabs/widgets/ChipExplosionHuge", (GameObject prefab) =>
					{
						explosionsPrefab = prefab;
					}, false);
			}

			//Explosion background effect.
			explosions = Object.Instantiate(explosionsPrefab);
			// The emitter script is added at runtime to drive the prefab's particles.
			explosions.AddComponent<ParticleEmitControllerScript>();
			explosions.transform.position = new Vector3(
				ScreenUtils.ScreenCenterPosition.x,
				ScreenUtils.ScreenCenterPosition.y,
				320f);
			// Transition celebrations leave the explosion off the clear list, so coClearEffects's
			// base clear does not pick it up.
			if (isForTransitions == false)
			{
				AddObjToClearList(explosions);
			}
		}

		/// <summary>
		/// Drains epicWinObjects completely, destroying each entry. The null check skips entries
		/// already gone, since Unity's == reports destroyed objects as null.
		/// </summary>
		protected void ClearWinningFireworks()
		{
			while (epicWinObjects.Count > 0)
			{
				GameObject obj = epicWinObjects.Dequeue();
				if (obj != null)
				{
					Object.Destroy(obj);
				}
			}
		}

		/// <summary>
		/// Loads six firework emitters one after another, each request awaited before the next. Two
		/// Fireworks_01 sit at screen centre on the bottom edge (centre y minus half the world
		/// height), z 305. Pairs of Fireworks_02 and Fireworks_03 sit 35% of the world width either
		/// side; with WorldWidth 2000 that is ±700.
		/// </summary>
		protected IEnumerator coCreateFireworks(Vector3 forceTranslation = default(Vector3))
		{
			// Each load callback writes its own slot, so the order of the array matches the order
			// of the requests.
			GameObject[] fireworks = new GameObject[6];
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", 
				"prefabs/widgets/Fireworks_01", (GameObject prefab) =>
				{
					GameObject firework = Object.Instantiate(prefab);
					firework.transform.position = new Vector3(
						ScreenUtils.ScreenCenterPosition.x,
						ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f),
						305f);
					ParticleEmitControllerScript fireworkParticleEmitController  = firework.AddComponent<ParticleEmitControllerScript>();
					// Energy scales with screen height: WorldHeight 1536 gives 1.536 here and
					// 0.768 for the 0.0005 emitters.
					fireworkParticleEmitController.SetEnergy(ScreenUtils.WorldHeight * 0.001f);
					// The first firework sets only EmitTime, so it starts without the 8 s delay
					// given to the other five.
					fireworkParticleEmitController.EmitTime = 3f;

					fireworks[0] = firework;
				}, false);

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", 
				"prefabs/widgets/Fireworks_01", (GameObject prefab) =>
				{
					GameObject firework = Object.Instantiate(prefab);
					firework.transform.position = new Vector3(
						ScreenUtils.ScreenCenterPosition.x,
						ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f),
						305f);
					ParticleEmitControllerScript fireworkParticleEmitController  = firework.AddComponent<ParticleEmitControllerScript>();
					fireworkParticleEmitController.SetEnergy(ScreenUtils.WorldHeight * 0.001f);
					// Delayed 8 s, emitting for 5 s, alive for 16 s; the four side fireworks below
					// use the same timing.
					fireworkParticleEmitController.TimeDelay = 8f;
					fireworkParticleEmitController.EmitTime = 5f;
					fireworkParticleEmitController.LifeTime = 16f;

					fireworks[1] = firework;
				}, false);


			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", 
				"prefabs/widgets/Fireworks_02", (GameObject prefab) =>
				{
					GameObject firework = Object.Instantiate(prefab);
					firework.transform.position = new Vector3(
						ScreenUtils.ScreenCenterPosition.x + ScreenUtils.WorldWidth * 0.35f,
						ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f),
						305f);
					ParticleEmitControllerScript fireworkParticleEmitController  = firework.AddComponent<ParticleEmitControllerScript>();
					fireworkParticleEmitController.SetEnergy(ScreenUtils.WorldHeight * 0.0005f);
					fireworkParticleEmitController.TimeDelay = 8f;
					fireworkParticleEmitController.EmitTime = 5f;
					fireworkParticleEmitController.LifeTime = 16f;

					fireworks[2] = firework;
				}, false);

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", 
				"prefabs/widgets/Fireworks_02", (GameObject prefab) =>
				{
					GameObject firework = Object.Instantiate(prefab);
					firework.transform.position = new Vector3(
						ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth * 0.35f,
						ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f),
						305f);
					ParticleEmitControllerScript fireworkParticleEmitController  = firework.AddComponent<ParticleEmitControllerScript>();
					fireworkParticleEmitController.SetEnergy(ScreenUtils.WorldHeight * 0.0005f);
					fireworkParticleEmitController.TimeDelay = 8f;
					fireworkParticleEmitController.EmitTime = 5f;
					fireworkParticleEmitController.LifeTime = 16f;

					fireworks[3] = firework;
				}, false);

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", 
				"prefabs/widgets/Fireworks_03", (GameObject prefab) =>
				{
					GameObject firework = Object.Instantiate(prefab);
					firework.transform.position = new Vector3(
						ScreenUtils.ScreenCenterPosition.x + ScreenUtils.WorldWidth * 0.35f,
						ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f),
						305f);
					ParticleEmitControllerScript fireworkParticleEmitController  = firework.AddComponent<ParticleEmitControllerScript>();
					fireworkParticleEmitController.SetEnergy(ScreenUtils.WorldHeight * 0.0005f);
					fireworkParticleEmitController.TimeDelay = 8f;
					fireworkParticleEmitController.EmitTime = 5f;
					fireworkParticleEmitController.LifeTime = 16f;

					fireworks[4] = firework;
				}, false);

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", 
				"prefabs/widgets/Fireworks_03", (GameObject prefab) =>
				{
					GameObject firework = Object.Instantiate(prefab);
					firework.transform.position = new Vector3(
						ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth * 0.35f,
						ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f),
						305f);
					ParticleEmitControllerScript fireworkParticleEmitController  = firework.AddComponent<ParticleEmitControllerScript>();
					fireworkParticleEmitController.SetEnergy(ScreenUtils.WorldHeight * 0.0005f);
					fireworkParticleEmitController.TimeDelay = 8f;
					fireworkParticleEmitController.EmitTime = 5f;
					fireworkParticleEmitController.LifeTime = 16f;

					fireworks[5] = firework;
				}, false);

			// Runs only after all six loads, so every slot has been filled by its callback before
			// it is registered for clearing.
			foreach (GameObject firework in fireworks)
			{
				AddObjToClearList(firework);
				// The default zero vector has magnitude 0 and leaves positions unchanged.
				// Translate(Vector3) moves in the object's local space.
				if (forceTranslation.magnitude > 0f)
				{
					firework.transform.Translate(forceTranslation);
				}
			}
		}

		/// <summary>
		/// Creates the gamble button and sets the position, checks to trigger
		/// </summary>
		/// <param name="gambleButtonAnchor">Gamble button anchor.</param>
		protected bool CheckGambleTrigger(GameObject gambleButtonAnchor)
		{
			// Anchors the gamble button to the passed object's transform at local (0, -400, 1). It
			// then asks GambleManager whether a gamble triggers for the current game, using
			// GetGameName.
			DorveRo.Meta.Gamble.GambleManager.GetInstance().SetGambleButtonAnchor(gambleButtonAnchor.transform, new Vector3(GAMBLE_BUTTON_X_POS, GAMBLE_BUTTON_Y_POS, GAMBLE_BUTTON_Z_POS), 16);
			return DorveRo.Meta.Gamble.GambleManager.GetInstance().CheckGambleTrigger(GetGameName());
		}

		/// <summary>
		/// Hides the gamble button first, since a text kept alive for gambling carries it. Next it
		/// stops this component's coroutines so a celebration paused in a wait does not resume on
		/// cleared objects. Then it runs the base clear and finally drains epicWinObjects.
		/// </summary>
		public override IEnumerator coClearEffects()
		{
			//Make sure to hide the gamble button when we need to.
			DorveRo.Meta.Gamble.GambleManager.GetInstance().HideGambleButton();
			StopAllCoroutines();
			yield return StartCoroutine(Base_EffectsControllerBase_coClearEffects());

			ClearWinningFireworks();
		}

		/// <summary>
		/// The four Create methods differ only in coin count (15, 38, 75, 230), and Huge adds
		/// fireworks. Shared elements and coins start as separate, unawaited coroutines, so coins
		/// may begin before the shared explosion has loaded.
		/// </summary>
		public void CreateSlotsWinCelebrationEffectSmall(int chipWin = 5000)
		{
			StartCoroutine(coCreateSharedElementsForWinCelebrations(false));
			StartCoroutine(coSpawnCelebrationCoins(15, chipWin));
		}

		public void CreateSlotsWinCelebrationEffectNormal(int chipWin = 5000)
		{
			StartCoroutine(coCreateSharedElementsForWinCelebrations(false));
			StartCoroutine(coSpawnCelebrationCoins(38, chipWin));
		}
		
		public void CreateSlotsWinCelebrationEffectBig(int chipWin = 5000)
		{
			StartCoroutine(coCreateSharedElementsForWinCelebrations(false));
			StartCoroutine(coSpawnCelebrationCoins(75, chipWin));
		}
		
		public void CreateSlotsWinCelebrationEffectHuge(int chipWin = 5000)
		{
			StartCoroutine(coCreateSharedElementsForWinCelebrations(false));
			StartCoroutine(coSpawnCelebrationCoins(230, chipWin));
			StartCoroutine(coCreateFireworks());
		}

		/// <summary>
		/// Creates the bonus win celebration.  Used for creating celebrations from non-slots events.
		/// </summary>
		public IEnumerator coCreateSlotsWinCelebrationTransitionTemp(long winnings, float yOffset = 0, string title = "", bool shouldShowShroud = false, long ClaimID = long.MinValue)
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_mirage_bonus_doober, 0.5f);

			// With winnings of 0 the panel is shown even when shouldShowShroud is false.
			if (winnings == 0 || shouldShowShroud)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"Prefabs/Effects/BlockingPanelTransition", (GameObject prefab) =>
					{
						GameObject blockingPanelPrefab = Object.Instantiate(prefab);
						blockingPanelPrefab.name = "BlockingPanelTransition";
						// Attached to the effects manager's default root rather than the current
						// view.
						EffectsManager.GetInstance().AttachObjectToDefaultRoot(blockingPanelPrefab);
						blockingPanelPrefab.transform.position = new Vector3(
							ScreenUtils.ScreenCenterPosition.x,
							ScreenUtils.ScreenCenterPosition.y,
							225f);
					}, false);
			}

			StartCoroutine(coCreateSharedElementsForWinCelebrations(false));
			StartCoroutine(coSpawnCelebrationCoins(75, winnings, true, yOffset, title, ClaimID));
		}

		/// <summary>
		/// Shows a small celebration for a win; small win banner.
		/// </summary>
		/// <returns>The small win.</returns>
		public IEnumerator coShowSmallWin(long totalWin, bool isFreeSpin = false, long claimId = long.MinValue, bool playSFX = true, Vector3 effectOffset = default(Vector3))
		{
			if (playSFX)
			{
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_small, 0.5f);
			}

			GameObject explosion = null;
			GameObject text = null;

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipExplosionSmall", go => { explosion = go; }, false);

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipWinSmall", go => { text = go; }, false);

			// InstantiateAndAnchorPrefab returns the instance, which replaces the prefab reference
			// held in the same local.
			explosion = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter, effectOffset) as GameObject);

			AddObjToClearList(explosion);

			text = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(text, NinePointAnchor.Location.MiddleCenter, CHIP_WIN_TEXT_OFFSET + effectOffset) as GameObject);

			AddObjToClearList(text);

			// The text prefab must contain a child named "ChipWinAmount" with a tk2dTextMesh; the
			// same holds for every tier below.
			tk2dTextMesh tm = (GameObjectUtils.GetChildGameObjectByName(text, "ChipWinAmount")
				.GetComponent<tk2dTextMesh>());
			tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT));

			// Start the win chip count up effect, and wait for it to finish.
			yield return StartCoroutine(coWinShowText(text));
			// The && short-circuits, so a free spin never anchors the gamble button or queries the
			// trigger.
			bool gambleTriggerReady = !isFreeSpin && CheckGambleTrigger(text);
			UpdateDisplayOrClaim(totalWin, claimId);

			yield return new WaitForSeconds(1.0f);

			//Destroy the prefabs, text included
			Object.Destroy(explosion);
			
			// When a gamble triggered, the text stays because the button is anchored to it; the
			// clear list or coClearEffects removes it later.
			if (gambleTriggerReady == false)
			{
				Object.Destroy(text);
			}
		}

		/// <summary>
		/// Shows the medium win.
		/// </summary>
		/// <returns>The medium win.</returns>
		public IEnumerator coShowMediumWin(long totalWin, bool isFreeSpin = false,
			long claimId = long.MinValue, bool playSFX = true, Vector3 effectOffset = default(Vector3))
		{
			if (playSFX)
			{
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_med, 0.5f);
			}

			GameObject explosion = null;
			GameObject text = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipExplosionMedium", go => { explosion = go; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipWinMedium", go => { text = go; }, false);
			explosion = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter, effectOffset) as GameObject);
			AddObjToClearList(explosion);
			text = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(text, NinePointAnchor.Location.MiddleCenter, CHIP_WIN_TEXT_OFFSET + effectOffset) as GameObject);
			AddObjToClearList(text);
			tk2dTextMesh tm = GameObjectUtils.GetChildGameObjectByName(text, "ChipWinAmount").GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT));

			// Start the win chip count up effect, and wait for it to finish.
			yield return StartCoroutine(coWinShowText(text));
			bool gambleTriggerReady = !isFreeSpin && CheckGambleTrigger(text);
			SpawnChipDoobers(new Vector3[] { new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f) }, 5, claimId);
			yield return new WaitForSeconds(1.0f);

			if (gambleTriggerReady == false)
			{
				// Waits for the hide animation to finish so the text is not destroyed
				// mid-animation.
				yield return StartCoroutine(coWinHideText(text));
				Object.Destroy(text);
			}

			Object.Destroy(explosion);
			// The 1f argument is passed only by this tier; the huge and epic tiers use the call's
			// other overload.
			yield return StartCoroutine(RatingManager.GetInstance().Check2ShowRatingDialog(RatingManager.WinningEnum.MediumWin, 1f));

			DorveRo.Segmentation.LeanplumManager.Instance.Track(
				DorveRo.Segmentation.LeanplumEventId.WIN, 
				new Dictionary<string, object>{
					{ "size", "big" }, 
                    { "game", GetGameName() }, 
                    { "chips", totalWin },
				});
		}

		/// <summary>
		/// Shows the huge win.
		/// </summary>
		/// <returns>The huge win.</returns>
		public IEnumerator coShowHugeWin(long totalWin, bool isFreeSpin = false,
			long claimId = long.MinValue, bool playSFX = true, Vector3 effectOffset = default(Vector3), string textStr = null)
		{
			if (playSFX)
			{
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_big, 0.5f);
			}

			GameObject explosion = null;
			GameObject text = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipExplosionHuge", go => { explosion = go; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipWinHuge", go => { text = go; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipWinWaterfall", prefab => { shower = prefab; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
                "prefabs/widgets/Doober_Collider", prefab => { colliderObject = prefab; }, false);
            explosion = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter, effectOffset) as GameObject);
			AddObjToClearList(explosion);
			text = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(text, NinePointAnchor.Location.MiddleCenter, CHIP_WIN_TEXT_OFFSET + effectOffset) as GameObject);
			if (textStr != null)
			{
				tk2dTextMesh textMesh = GameObjectUtils.GetChildGameObjectByName(text, "ChipWinText").GetComponent<tk2dTextMesh>();
				tk2dTextMeshUtils.SetText(textMesh, textStr);
			}
			AddObjToClearList(text);

			tk2dTextMesh tm = GameObjectUtils.GetChildGameObjectByName(text, "ChipWinAmount").GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT));

			// Start the win chip count up effect.
			StartCoroutine(coWinShowText(text));
			bool gambleTriggerReady = !isFreeSpin && CheckGambleTrigger(text);
			// The subview is captured before the 0.5 s wait and compared afterwards. The waterfall
			// is then built only if the player is still on the same subview it would be parented
			// to.
			spawnSource = ScreenUtils.GetSubview();
			hasWaitThenSpawnDoober = true;
			yield return new WaitForSeconds(0.5f);
			if (spawnSource == ScreenUtils.GetSubview())
			{
                colliderObject = UnityEngine.Object.Instantiate(colliderObject);
				AddObjToClearList(colliderObject);
				// The collider sits 80 units below the bottom edge of the screen at z 75.
				colliderObject.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f) - 80f,
					75f);
				shower = Object.Instantiate(shower);
				AddObjToClearList(shower);
				ParticleEmitControllerScript coinsScript = shower.AddComponent<ParticleEmitControllerScript>();
				// Unlike the epic tier, the waterfall here also follows effectOffset.
				shower.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y,
					320f)
					+ effectOffset;
				coinsScript.SetEmissionRate(75f);

				// Parenting to the captured subview makes the waterfall move and be torn down with
				// that subview.
				shower.transform.parent = spawnSource;
			}

			yield return new WaitForSeconds(2.0f);
			// Two spawn points 20% of the world width either side of centre; with WorldWidth 2000
			// that is ±400, both 45% of the height below centre.
			SpawnChipDoobers(new Vector3[] {
				new Vector3(ScreenUtils.ScreenCenterPosition.x - (ScreenUtils.WorldWidth * 0.2f), ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f),
				new Vector3(ScreenUtils.ScreenCenterPosition.x + (ScreenUtils.WorldWidth * 0.2f), ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f)
			}, 10, claimId);

			if (gambleTriggerReady == false)
			{
				yield return StartCoroutine(coWinHideText(text));
				// An extra 0.6 s after hiding, before the text is destroyed.
				yield return new WaitForSeconds(0.6f);
				Object.Destroy(text);
			}

			Object.Destroy(explosion);
			Object.Destroy(shower);
			Object.Destroy(colliderObject);
			yield return StartCoroutine(RatingManager.GetInstance().Check2ShowRatingDialog(RatingManager.WinningEnum.BigWin));

			DorveRo.Segmentation.LeanplumManager.Instance.Track(
				DorveRo.Segmentation.LeanplumEventId.WIN, 
				new Dictionary<string, object>{
					{ "size", "huge" }, 
                    { "game", GetGameName() }, 
                    { "chips", totalWin },
				});
		}

		/// <summary>
		/// Shows the epic win.
		/// </summary>
		/// <returns>The epic win.</returns>
		public IEnumerator coShowEpicWin(long totalWin, bool isFreeSpin = false,
			long claimId = long.MinValue, bool playSFX = true, Vector3 effectOffset = default(Vector3), string textStr = null)
		{
			GameObject explosion = null;
			GameObject text = null;

			if (playSFX)
			{
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_epic_window_appear, 0.5f);
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_epic, 0.5f);
			}

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipExplosionEpic", go => { explosion = go; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipWinEPIC", go => { text = go; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipWinWaterfall", prefab => { shower = prefab; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
                "prefabs/widgets/Doober_Collider", prefab => { colliderObject = prefab; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipWinEpicFireWorks", prefab => { fireworks = prefab; }, false);

			explosion = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter, effectOffset) as GameObject);
			AddObjToClearList(explosion);
			text = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(text, NinePointAnchor.Location.MiddleCenter, CHIP_WIN_TEXT_OFFSET + effectOffset) as GameObject);
			AddObjToClearList(text);
			if (textStr != null)
			{
				tk2dTextMesh textMesh = GameObjectUtils.GetChildGameObjectByName(text, "ChipWinText").GetComponent<tk2dTextMesh>();
				tk2dTextMeshUtils.SetText(textMesh, textStr);
			}

			tk2dTextMesh tm = GameObjectUtils.GetChildGameObjectByName(text, "ChipWinAmount").GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT));

			// Start the win chip count up effect, and wait for it to finish.
			yield return StartCoroutine(coWinShowText(text));

			if (!isFreeSpin)
			{
				CheckGambleTrigger(text);
			}

			// Requires a PulseScale component on the "ChipWinAmount" child; the pulse starts only
			// after the count-up has finished.
			GameObjectUtils.GetChildGameObjectByName(text, "ChipWinAmount").GetComponent<PulseScale>().Pulse();

			spawnSource = ScreenUtils.GetSubview();
			hasWaitThenSpawnDoober = true;
			yield return new WaitForSeconds(0.5f);
			if (spawnSource == ScreenUtils.GetSubview())
			{
				colliderObject = UnityEngine.Object.Instantiate(colliderObject);
				AddObjToClearList(colliderObject);
				colliderObject.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f) - 80f,
					75f);
				shower = Object.Instantiate(shower);
				AddObjToClearList(shower);
				ParticleEmitControllerScript coinsScript = (shower.AddComponent<ParticleEmitControllerScript>());
				shower.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y,
					320f);
				coinsScript.SetEmissionRate(100f);

				// Anchored to the main view's upper-right corner rather than the current view
				// controller used for the explosion and text.
				fireworks = ViewManager.GetInstance().GetMainView().InstantiateAndAnchorPrefab(fireworks, NinePointAnchor.Location.UpperRight) as GameObject;
				// Queued only inside this branch, so if the subview changed during the wait the
				// text stays only on the clear list.
				epicWinObjects.Enqueue(text);
				epicWinObjects.Enqueue(fireworks);

				shower.transform.parent = spawnSource;
			}

			yield return new WaitForSeconds(2.0f);
			SpawnChipDoobers(
				new Vector3[] {
					new Vector3(ScreenUtils.ScreenCenterPosition.x - (ScreenUtils.WorldWidth * 0.2f), ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f),
					new Vector3(ScreenUtils.ScreenCenterPosition.x + (ScreenUtils.WorldWidth * 0.2f), ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f),
					new Vector3(ScreenUtils.ScreenCenterPosition.x + (ScreenUtils.WorldWidth * 0.2f), ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f)
				}, 
				10, 
				claimId);
			// The text is not destroyed here; it leaves through the epic queue or the clear list.
			yield return new WaitForSeconds(0.6f);
			Object.Destroy(explosion);
			Object.Destroy(shower);
			Object.Destroy(colliderObject);
			yield return StartCoroutine(RatingManager.GetInstance().Check2ShowRatingDialog(RatingManager.WinningEnum.EpicWin));

			DorveRo.Segmentation.LeanplumManager.Instance.Track(
				DorveRo.Segmentation.LeanplumEventId.WIN, 
				new Dictionary<string, object>{
					{ "size", "epic" }, 
                    { "game", GetGameName() }, 
                    { "chips", totalWin },
				});
		}

		/// <summary>
		/// Unlike the tiered shows it takes no isFreeSpin, effectOffset or custom text and never
		/// checks the gamble trigger, so the text is always hidden and destroyed at the end. The
		/// amount is tinted with the configured default chip colour. None of the objects built here
		/// are added to the clear list, so only the Destroy calls at the end remove them.
		/// </summary>
		public override IEnumerator ShowAdventureWin(long totalWin, long claimId = long.MinValue)
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_big, 0.5f);
			GameObject explosion = null;
			GameObject text = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"main",
				"prefabs/widgets/ChipExplosionHuge", go => { explosion = go; });
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"main",
				"prefabs/widgets/ChipWinHuge", go => { text = go; });
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipWinWaterfall", prefab => { shower = prefab; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/Doober_Collider", prefab => { colliderObject = prefab; }, false);
			explosion = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter) as GameObject);
			text = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(text, NinePointAnchor.Location.MiddleCenter, CHIP_WIN_TEXT_OFFSET) as GameObject);
			tk2dTextMesh tm = GameObjectUtils.GetChildGameObjectByName(text, "ChipWinAmount").GetComponent<tk2dTextMesh>();
			tm.color = ConfigManager.Config.GetDefaultChipColor();
			tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT));
			// Unawaited, so the count-up overlaps the 0.5 s wait and the waterfall setup.
			StartCoroutine(coWinShowText(text));
			spawnSource = ScreenUtils.GetSubview();
			hasWaitThenSpawnDoober = true;
			yield return new WaitForSeconds(0.5f);
			if (spawnSource == ScreenUtils.GetSubview())
			{
				colliderObject = UnityEngine.Object.Instantiate(colliderObject);
				colliderObject.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f) - 80f,
					75f);
				shower = Object.Instantiate(shower);
				ParticleEmitControllerScript coinsScript = shower.AddComponent<ParticleEmitControllerScript>();
				shower.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y,
					320f);
				coinsScript.SetEmissionRate(75f);

				shower.transform.parent = spawnSource;
			}

			yield return new WaitForSeconds(2.0f);
			// Spawns doobers without a claim id, so the claimId parameter is not passed through
			// here.
			SpawnChipDoobers(new Vector3[] {
				new Vector3(ScreenUtils.ScreenCenterPosition.x - (ScreenUtils.WorldWidth * 0.2f), ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f),
				new Vector3(ScreenUtils.ScreenCenterPosition.x + (ScreenUtils.WorldWidth * 0.2f), ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f)
			}, 10);

			yield return StartCoroutine(coWinHideText(text));
			yield return new WaitForSeconds(0.6f);
			Object.Destroy(text);
			Object.Destroy(explosion);
			Object.Destroy(shower);
			Object.Destroy(colliderObject);
			yield return StartCoroutine(RatingManager.GetInstance().Check2ShowRatingDialog(RatingManager.WinningEnum.BigWin));
		}

		/// <summary>
		/// Follows the same sequence as ShowAdventureWin, including the chip-colour tint, unawaited
		/// count-up, subview check and unconditional text teardown, and ends with the BigWin rating
		/// check.
		/// </summary>
		public override IEnumerator coShowQuestWin(long totalWin, long claimId = long.MinValue)
		{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_xcal_chipwin_big, 0.5f);
			GameObject explosion = null;
			GameObject text = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"main",
				"prefabs/widgets/ChipExplosionHuge", go => { explosion = go; });
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
				"main",
				"prefabs/widgets/ChipWinHuge", go => { text = go; });
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/ChipWinWaterfall", prefab => { shower = prefab; }, false);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main",
				"prefabs/widgets/Doober_Collider", prefab => { colliderObject = prefab; }, false);
			explosion = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(explosion, NinePointAnchor.Location.MiddleCenter) as GameObject);
			text = (ViewManager.GetInstance().GetCurrentViewController()
				.InstantiateAndAnchorPrefab(text, NinePointAnchor.Location.MiddleCenter, CHIP_WIN_TEXT_OFFSET) as GameObject);
			tk2dTextMesh tm = GameObjectUtils.GetChildGameObjectByName(text, "ChipWinAmount").GetComponent<tk2dTextMesh>();
			tm.color = ConfigManager.Config.GetDefaultChipColor();
            tk2dTextMeshUtils.SetText(tm, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT));
			StartCoroutine(coWinShowText(text));
			spawnSource = ScreenUtils.GetSubview();
			hasWaitThenSpawnDoober = true;
			yield return new WaitForSeconds(0.5f);
			if (spawnSource == ScreenUtils.GetSubview())
			{
                colliderObject = UnityEngine.Object.Instantiate(colliderObject);
				colliderObject.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.5f) - 80f,
					75f);
				shower = Object.Instantiate(shower);
				ParticleEmitControllerScript coinsScript = shower.AddComponent<ParticleEmitControllerScript>();
				shower.transform.position = new Vector3(
					ScreenUtils.ScreenCenterPosition.x,
					ScreenUtils.ScreenCenterPosition.y,
					320f);
				coinsScript.SetEmissionRate(75f);

				shower.transform.parent = spawnSource;
			}

			yield return new WaitForSeconds(2.0f);
			// Like the adventure win, doobers are spawned without passing claimId.
			SpawnChipDoobers(new Vector3[] {
				new Vector3(ScreenUtils.ScreenCenterPosition.x - (ScreenUtils.WorldWidth * 0.2f), ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f),
				new Vector3(ScreenUtils.ScreenCenterPosition.x + (ScreenUtils.WorldWidth * 0.2f), ScreenUtils.ScreenCenterPosition.y - (ScreenUtils.WorldHeight * 0.45f), 886f)
			}, 10);

			yield return StartCoroutine(coWinHideText(text));
			yield return new WaitForSeconds(0.6f);
			Object.Destroy(text);
			Object.Destroy(explosion);
			Object.Destroy(shower);
			Object.Destroy(colliderObject);
			yield return StartCoroutine(RatingManager.GetInstance().Check2ShowRatingDialog(RatingManager.WinningEnum.BigWin));
		}

		/// <summary>
		/// Public entry point that starts coCreateFireworks without waiting. A zero translation
		/// leaves the fireworks at their default positions.
		/// </summary>
		public void CreateAndTranslateFireworks(Vector3 translation)
		{
			StartCoroutine(coCreateFireworks(translation));
		}
	}
}
