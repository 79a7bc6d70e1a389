using EvvaRel.Framework;
using System.Collections;
using UnityEngine;
using EvvaRel.Audio;

namespace EvvaRel.Games.Panda
{
	public class PandaMissileBonusGameController : MonoBehaviour
	{

		private PandeMissileBonusBuildingController buildingController;
		private PandeMissileBonusPandasController pandasController;
		private PandeMissileBonusShipController shipController;
		private PandeMissileBonusBombController bombController;
		private PandaMissileBonusSubView bonusSubview;
		private PandeMissileBonusDialogController dialogController;


		private bool allBuildingsFrozen = false;
		private int winningsToClaim = 0;
		private int numMissilesHit = 0;
		bool okIntroPressed = false;
		bool okOutroPressed = false;
		bool playerFrozen = false;

		MissileBonusState.MissileBomb[][] waves;
		private int consolationCredits = 0;


		private const float introDelay = 2.0f;

		private float secondsBetweenWaves = 3.0f;
		private float bombDropIntermittentFactor = 0.2f;
		private const float playerFreezeSeconds = 3.0f;
		private const float afterWavesWaitSeconds = 1.0f;

		bool swipeAvailable = true;

		int numPreFreezeBombs = 6;
		bool inPreFreeze = false;


		// explosion effect when animation time is up (plus end of music)
		private const float destroyShipSequenceTime = 4.5f;
		private const float destroyShipSequenceExplolsionSpread = 200.0f;
		private const float destroyShipSequenceExplosionTime = 0.15f;
		private const float destroyShipSequenceGatorSwitchTime = 0.75f;

		void Start()
		{
			pandasController = GetComponent<PandeMissileBonusPandasController>();
			shipController = GetComponent<PandeMissileBonusShipController>();
			buildingController = GetComponent<PandeMissileBonusBuildingController>();
			bombController = GetComponent<PandeMissileBonusBombController>();
			bonusSubview = GetComponent<PandaMissileBonusSubView>();
			dialogController = GetComponent<PandeMissileBonusDialogController>();
		}

		public void StartGame()
		{
			// Waves must be supplied through SetWavesAndConsolation before the game starts.
			if (waves == null)
			{
				System.Diagnostics.Trace.TraceError("Cannot run Missile Bonus unless waves are set.");
				return;
			}

			StartCoroutine(RunGame());
		}

		IEnumerator RunGame()
		{
			// Swiping stays off except while the waves run, and a freeze also turns it off until
			// RestorePlayerFromFreeze ends.
			swipeAvailable = false; // disable swipe control during intro

			yield return StartCoroutine(DoIntro());
			swipeAvailable = true; // and renable it to run waves
			yield return StartCoroutine(StartWaves());
			swipeAvailable = false; // disable once waves are over
			yield return new WaitForSeconds(afterWavesWaitSeconds);
			yield return StartCoroutine(DoOutro());
			bonusSubview.GameOver();
		}

		IEnumerator DoIntro()
		{
			yield return new WaitForSeconds(introDelay);

			// make the saucer fly in
			float animTimeSecs = shipController.PlayAnim(SaucerAnim.INTRO);
			yield return new WaitForSeconds(animTimeSecs);

			// saucer hum
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_saucer_loop, 0.8f, 0f, true);

			// show instructions
			yield return StartCoroutine(dialogController.ShowIntroDialog());

			// and wait for OK to be pressed
			while (okIntroPressed == false)
			{
				yield return new WaitForSeconds(0.5f);
			}

			// when player presses Go! then saucer raises up again
			animTimeSecs = shipController.PlayAnim(SaucerAnim.MOVEUP);

			// Waits only 80% of the raise animation so the waves begin while the saucer finishes
			// rising.
			yield return new WaitForSeconds(animTimeSecs * 0.8f);

		}

		public void SetOKIntroPressed()
		{
			okIntroPressed = true;
		}

		public void SetOKOutroPressed()
		{
			okOutroPressed = true;
		}


		IEnumerator DoOutro()
		{
			// A freeze near the end of the waves can still be running here; this waits until
			// RestorePlayerFromFreeze clears the flag and the saucer reaches its raised idle, so
			// the descent below does not clash with the freeze animation.
			if (playerFrozen)
			{
				// wait for player to be defrosted
				while (playerFrozen)
				{
					yield return new WaitForSeconds(0.5f);
				}

				// wait for player to fly up
				bool upIdleIsPlaying = false;
				while (upIdleIsPlaying == false)
				{
					yield return new WaitForSeconds(0.5f);
					upIdleIsPlaying = shipController.IsAnimPlaying(SaucerAnim.IDLEUP);
				}
				// RestorePlayerFromFreeze turns swiping back on, so it is turned off again here.
				swipeAvailable = false;
			}

			// saucer comes down when waves are done
			float animTimeSecs = shipController.PlayAnim(SaucerAnim.MOVEDOWN);
			yield return new WaitForSeconds(animTimeSecs + 1.0f);
			swipeAvailable = false;

			// give any consolations in
			if (consolationCredits > winningsToClaim)
			{
				// The shortfall tops the total up to exactly consolationCredits, e.g. consolation
				// 50 with 30 won adds 20. The far-off position keeps the counter from tying the
				// credits to any point on screen.
				AddCredits(consolationCredits - winningsToClaim, new Vector3(-99999.0f, -99999.0f, -99999.0f));
			}

			// stop saucer hum
			SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.pandabonus_saucer_loop);

			// The player wins unless the building controller reported every building frozen.
			if (!allBuildingsFrozen) // player IS the winner!
			{
				// saucer de-gatored and panda throws card on screen then lets go
				shipController.GatorSwitch();

				// pandas blast the saucer on their way by
				yield return StartCoroutine(PandasDestroyShip());

				// show you won dialog
				yield return StartCoroutine(dialogController.ShowWinDialog(winningsToClaim));

			}
			else // lost
			{
				pandasController.SetPose(PandaPose.LOSE);


				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_saucer_flyout, 0.5f);

				yield return new WaitForSeconds(1.5f);
				animTimeSecs = shipController.PlayAnim(SaucerAnim.OUTROGATORWINS);
				yield return new WaitForSeconds(animTimeSecs + 1.0f);

				// Flash gator flash so player notices them and not the saucer
				shipController.GatorSwitch();
				yield return new WaitForSeconds(0.5f);
				shipController.GatorSwitch();

				// show you lost dialog
				yield return StartCoroutine(dialogController.ShowLoseDialog(winningsToClaim));



			}

			// Stays here until SetOKOutroPressed is called; bonusSubview.GameOver runs only after
			// this.
			while (okOutroPressed == false)
			{
				yield return new WaitForSeconds(0.5f);
			}

			yield return new WaitForSeconds(1.0f);

		}

		IEnumerator PandasDestroyShip()
		{

			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_saucer_explode_win, 0.5f);

			// create a fake trail of fire from each panda ...
			GameObject swipeTrail = Instantiate(bonusSubview.swipeTrailPrefab);
			Vector3 pos = new Vector3(-300, 0, -1);
			float totalTime = destroyShipSequenceTime;
			float explodeTimer = destroyShipSequenceExplosionTime;
			float gatorSwitchTimer = destroyShipSequenceGatorSwitchTime;

			pos += shipController.saucer.gameObject.transform.localPosition;
			swipeTrail.transform.parent = this.transform;
			swipeTrail.transform.localPosition = pos;

			// move left and explode some
			float xSpeed = (Mathf.Abs(pos.x) * 2) / totalTime;

			while (totalTime > 0.0f)
			{

				// Set on every frame so that nothing can turn swiping back on while the sequence
				// runs.
				swipeAvailable = false;
				pandasController.FireAtTarget(swipeTrail);

				pos.x += xSpeed * Time.deltaTime;
				totalTime -= Time.deltaTime;
				swipeTrail.transform.localPosition = pos;

				gatorSwitchTimer -= Time.deltaTime;
				if (gatorSwitchTimer < 0.0f)
				{
					shipController.GatorSwitch();
					gatorSwitchTimer = destroyShipSequenceGatorSwitchTime;
				}

				explodeTimer -= Time.deltaTime;
				if (explodeTimer < 0.0f)
				{



					// Random.value can return 1.0, giving 3; the default case catches it along
					// with 2.
					int randVal = (int)(UnityEngine.Random.value * 3);
					switch (randVal)
					{
						case 0:
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_explode_1, 0.5f);
							break;
						case 1:
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_explode_2, 0.5f);
							break;
						default:
							SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_explode_3, 0.5f);
							break;
					}



					explodeTimer = destroyShipSequenceExplosionTime;
					Vector3 explodePos = swipeTrail.transform.localPosition;
					// Placed 5 units nearer on z than the saucer so the explosion draws in front
					// of it.
					explodePos.z = shipController.saucer.gameObject.transform.localPosition.z - 5.0f;
					// Offsets each explosion by up to 200 units either way around the trail, since
					// 200 - 400*r runs from +200 to -200.
					explodePos.x += destroyShipSequenceExplolsionSpread - (400 * UnityEngine.Random.value);
					explodePos.y += destroyShipSequenceExplolsionSpread - (400 * UnityEngine.Random.value);
					bonusSubview.AddEffectToPosition(bonusSubview.saucerSmallExplodeEffect, explodePos);
				}

				yield return null;
			}

			// and one final big explosion
			Vector3 saucerPos = shipController.saucer.gameObject.transform.localPosition;
			bonusSubview.AddEffectToPosition(bonusSubview.saucerFinalExplodeEffect, saucerPos);

			pandasController.StopFireAtTarget();
			pandasController.SetPose(PandaPose.WIN);

			// kill the trail!
			Destroy(swipeTrail);

			// and finally just kill the ship
			shipController.saucer.gameObject.SetActive(false);
		}


		public IEnumerator StartWaves()
		{
			yield return StartCoroutine(DoWaves());
		}

		BombType GetNextBombType(int waveNo, int bombNo)
		{
			int type = waves[waveNo][bombNo].Type;
			switch (type)
			{
				case 0:
					return BombType.BOMB1;
				case 1:
					return BombType.BOMB2;
				case 2:
					return BombType.BOMB3;
				case 3:
				// Any type value outside 0 to 2 falls through to a freeze bomb as well.
				default:
					return BombType.FREEZE;
			}
		}

		IEnumerator DoPrefreeze()
		{
			inPreFreeze = true;
			int bombNo = 0;
			while (bombNo < numPreFreezeBombs)
			{
				float randVal = UnityEngine.Random.value;
				randVal = randVal * randVal;
				// Same squared delay as the wave bombs, 0 to 0.2 seconds by default.
				yield return new WaitForSeconds(randVal * bombDropIntermittentFactor);

				// 1 cent bombs are dropped for no reward but make the player think they are winning!
				BombType btype;
				int bCredits;
				// With the default of 6 bombs this is index 3, so the freeze bomb falls fourth,
				// after three 1-credit bombs.
				if (bombNo == numPreFreezeBombs / 2)
				{
					// one freeze in the middle!
					btype = BombType.FREEZE;
					bCredits = -1;
				}
				else
				{
					// 1 cent losers elsewhere
					btype = BombType.BOMB1;
					bCredits = 1;
				}
				yield return StartCoroutine(bombController.DropNextBomb(btype, bCredits));

				bombNo++;
			}

			// wait for all bombs to hit their targets
			while (bombController.GetBombsInFlight() > 0)
			{
				yield return new WaitForSeconds(0.1f);
			}

			inPreFreeze = false;
		}

		IEnumerator DropWaveBombs(int waveNo)
		{
			int bombNo = 0;
			while (bombNo < waves[waveNo].Length)
			{
				// Checked before every drop so the rest of the wave stops at once when the flag is
				// set mid-wave; DoWaves checks it again to skip the remaining waves.
				if (allBuildingsFrozen)
				{
					// An early wave has a bigger win than all the buildings
					yield break;
				}

				float randVal = UnityEngine.Random.value;
				// Squaring a uniform value biases delays toward zero, so bombs mostly arrive in
				// quick bursts with an occasional longer gap; the delay stays between 0 and
				// bombDropIntermittentFactor seconds.
				randVal = randVal * randVal;  // square it to get sortous of sorta hostile fire!
				yield return new WaitForSeconds(randVal * bombDropIntermittentFactor);
				BombType btype = GetNextBombType(waveNo, bombNo);
				int bCredits = waves[waveNo][bombNo].Credits;
				yield return StartCoroutine(bombController.DropNextBomb(btype, bCredits));

				bombNo++;
			}
		}


		IEnumerator DoWaves()
		{
			int waveNo = 0;
			while (waveNo < waves.Length)
			{
				// set waves remaining for bomb sequence
				dialogController.WavesRemaining(waves.Length - waveNo);

				// remember the bomb misses so we can tell if this is a perfect wave!
				bombController.ResetBombsMissed();

				// drop bombs in burst
				yield return StartCoroutine(DropWaveBombs(waveNo));
				if (allBuildingsFrozen)
				{
					// An early wave has a bigger win than all the buildings
					yield break;
				}

				// now wait an amount of time where any missiles that were missed will have landed
				yield return new WaitForSeconds(secondsBetweenWaves);

				// might be some bombs still in flight!
				while (bombController.GetBombsInFlight() > 0)
				{
					yield return new WaitForSeconds(0.1f);
				}

				// rebuild buildings that survived
				buildingController.StartWave();

				// if there were no missiles missed this wave then give a cheery message
				if (bombController.GetBombsMissed() == 0)
				{
					SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Panda"), SoundList.pandabonus_dialog_goodjob, 0.5f);
					SlotsEffectsManager.GetInstance().DisplayHintText("GOOD JOB!", true, 1500);
					yield return new WaitForSeconds(1.2f);
				}

				waveNo++;

			}

			// dialog back to zeros
			dialogController.WavesRemaining(0);
		}

		public bool IsSwipeAvailable()
		{
			return swipeAvailable;
		}

		/// <summary>
		/// Swiping stays off for about three seconds until RestorePlayerFromFreeze runs its three
		/// 1-second steps.
		/// </summary>
		public void PlayerFreeze()
		{
			playerFrozen = true;



			GameObject effect1 = Instantiate(bonusSubview.pandaFreezeEffect);
			GameObject effect2 = Instantiate(bonusSubview.pandaFreezeEffect);
			GameObject effect3 = Instantiate(bonusSubview.pandaFreezeEffect);
			effect1.transform.parent = pandasController.panda1.gameObject.transform;
			effect2.transform.parent = pandasController.panda2.gameObject.transform;
			effect3.transform.parent = pandasController.panda3.gameObject.transform;
			Vector3 pos = new Vector3(0, 0, 4.0f);
			effect1.transform.localPosition = pos;
			effect2.transform.localPosition = pos;
			effect3.transform.localPosition = pos;

			dialogController.FreezeTextOn();

			// pandas stop firing and cower
			pandasController.StopFireAtTarget();
			pandasController.SetPose(PandaPose.FROZEN);
			swipeAvailable = false;

			// Runs alone so the bombs keep falling while the player is frozen.
			StartCoroutine(RestorePlayerFromFreeze(effect1, effect2, effect3));
		}

		IEnumerator RestorePlayerFromFreeze(GameObject effect1, GameObject effect2, GameObject effect3)
		{
			float animTimeSecs = 0.0f;
			// move down
			animTimeSecs = shipController.PlayAnim(SaucerAnim.MOVEDOWN);
			// The saucer's descent time is not waited on; each step here is a fixed 1 second, for
			// three seconds in all.
			yield return new WaitForSeconds(1.0f);

			// gator/no gator
			shipController.GatorSwitch();

			yield return new WaitForSeconds(1.0f);

			shipController.GatorSwitch();

			yield return new WaitForSeconds(1.0f);

			shipController.GatorSwitch();

			// remove freeze text
			dialogController.FreezeTextOff();

			// move up again
			animTimeSecs = shipController.PlayAnim(SaucerAnim.MOVEUPAGAIN);

			Destroy(effect1);
			Destroy(effect2);
			Destroy(effect3);

			// pandas go back to idle behaviour
			pandasController.SetPose(PandaPose.IDLE);
			swipeAvailable = true;

			playerFrozen = false;

		}


		public void AllBuildingsFrozen()
		{
			allBuildingsFrozen = true;
		}

		public bool GetAllBuildingsFrozen()
		{
			return allBuildingsFrozen;
		}

		private void AddCredits(int val, Vector3 startPos)
		{
			// Hits during the pre-freeze run are never counted, so the 1-credit bombs dropped
			// there pay nothing even when shot down.
			if (inPreFreeze) return; // not valid

			winningsToClaim += val;
			dialogController.AddToTotal(val, startPos);
		}

		public void AcknowledgeHit(int val, Vector3 startPos)
		{
			numMissilesHit += 1;
			AddCredits(val, startPos);
		}

		public int GetWinnings()
		{
			return winningsToClaim;
		}

		public int GetMissilesHit()
		{
			return numMissilesHit;
		}

		public void SetWavesAndConsolation(MissileBonusState.MissileBomb[][] w, int consolation)
		{
			waves = w;
			consolationCredits = consolation;
		}



	}
}
