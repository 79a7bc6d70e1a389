/*
 * Runs the post-spin win celebration as a coroutine. Play turns the total payout into a multiple
 * of the last line bet and picks a celebration level from the spin metadata thresholds. It then
 * plays sounds, rolls the win counter up in WinDialogObject and, for the top level, spawns a
 * fireworks effect, timing each step from the per-level RollUpLengths and SoundsLenghts arrays
 * padded to MinimumWinCelebrationTime. A CHANGE_STATE "OnSkip" event sets skipPressed, which every
 * wait loop checks, and clears the dialog, the last sound and any fireworks. Reset must clear the
 * flag before the next Play.
 */
namespace GameEngine2.Strategies
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using static GameEngine2.GameEvents;
	using GameEngine2.ModelStrategies;
	using UnityEngine;

	/// <summary>
	/// Garvetra win celebration strategy.
	/// </summary>
	public class GarvetraWinCelebrationStrategy : AWinCelebrationStrategy
	{
		/// <summary>
		/// The skip pressed.
		/// </summary>
		protected bool skipPressed = false;
		/// <summary>
		/// The line bets.
		/// </summary>
		protected List<MetaInfoUnlock> lineBets;
		/// <summary>
		/// The minimum music volume.
		/// </summary>
		protected float minimumMusicVolume = 0.0f;

		/// <summary>
		/// The object clear list.
		/// </summary>
		protected List<GameObject> objectClearList = new List<GameObject>();

		/// <summary>
		/// The audio clip lengths in seconds for the 24 win sounds.
		/// </summary>
		protected float[] SoundsLenghts = { .996f, 1.068f, 1.392f, 1.5f, 1.932f, 2.544f, 3.768f, 4.38f, 4.74f, 6.288f, 8.34f, 11.472f, 14.172f,
											17.268f, 20.58f, 23.568f, 25.98f, 28.86f, 33.036f,34.08f,37.5f, 55.644f,55.644f,55.644f };

		/// <summary>
		/// The roll up lengths in seconds for the 24 win levels.
		/// </summary>
		protected float[] RollUpLengths = { .4f, .7f, 1.02f, 1.16f, 1.52f, 2.14f, 2.96f, 3.8f, 4f, 5.8f, 7.73f, 10.55f, 13.2f, 16.7f, 20.05f, 22.9f, 25.35f, 27.86f, 31.6f, 32.96f, 36.38f, 46.5f, 52.9f, 55.2f };

		/// <summary>
		/// The sound to stop a process
		/// </summary>
		protected string SoundToStop = "";

		/// <summary>
		/// Gets or sets the win dialog object.
		/// </summary>
		/// <value>The win dialog object.</value>
		public GameObject WinDialogObject { get; set; }

		/// <summary>
		/// Gets or sets the change game state event data.
		/// </summary>
		/// <value>The change game state event data.</value>
		public string ChangeGameStateEventData
		{
			get { return changeGameStateEventData; }
			set { changeGameStateEventData = value; }
		}

		/// <summary>
		/// The change game state event data.
		/// </summary>
		protected string changeGameStateEventData = "OnWinCelebrationComplete";

		/// <summary>
		/// The name of the bundle.
		/// </summary>
		protected string bundleName = "_games/commonkonami";

		/// <summary>
		/// Gets or sets the name of the bundle.
		/// </summary>
		/// <value>The name of the bundle.</value>
		public override string BundleName
		{
			get { return bundleName; }
			set { bundleName = value; }
		}

		/// <summary>
		/// The fireworks effect path name.
		/// </summary>
		protected string fireworksEffectPathName = "FX/GarvetraFireworksCelebration01";

		/// <summary>
		/// Gets or sets the name of the fireworks effect path.
		/// </summary>
		/// <value>The name of the fireworks effect path.</value>
		public override string FireworksEffectPathName
		{
			get { return fireworksEffectPathName; }
			set { fireworksEffectPathName = value; }
		}

		/// <summary>
		/// The hide text delay.
		/// </summary>
		protected float hideTextDelay = .6f;

		/// <summary>
		/// Gets or sets the hide text delay.
		/// </summary>
		/// <value>The hide text delay.</value>
		public override float HideTextDelay
		{
			get { return hideTextDelay; }
			set { hideTextDelay = value; }
		}

		/// <summary>
		/// The update chips delay.
		/// </summary>
		protected float updateChipsDelay = 2f;

		/// <summary>
		/// Gets or sets the update chips delay.
		/// </summary>
		/// <value>The update chips delay.</value>
		public override float UpdateChipsDelay
		{
			get { return updateChipsDelay; }
			set { updateChipsDelay = value; }
		}

		/// <summary>
		/// The music fade duration.
		/// </summary>
		protected float musicFadeDuration = 1f;

		/// <summary>
		/// Gets or sets the minimum volume that the music begins to fade in/out to.
		/// </summary>
		/// <value>The minimum music volume.</value>
		public float MinimumMusicVolume
		{
			get { return minimumMusicVolume; }
			set { minimumMusicVolume = value; }
		}

		/// <summary>
		/// Gets or sets music fade duration.
		/// </summary>
		/// <value>The music fade duration.</value>
		public float MusicFadeDuration
		{
			get { return musicFadeDuration; }
			set { musicFadeDuration = value; }
		}

		/// <summary>
		/// The minimum win celebration time.
		/// </summary>
		protected float minimumWinCelebrationTime = 2.1f;

		/// <summary>
		/// Gets or sets the minimum win celebration time.
		/// </summary>
		/// <value>The minimum win celebration time.</value>
		public float MinimumWinCelebrationTime
		{
			get { return minimumWinCelebrationTime; }
			set { minimumWinCelebrationTime = value; }
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		public override void Init()
		{
			// This subscription is what lets an OnSkip state change reach Handle_CHANGE_STATE
			// while Play is running.
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.CHANGE_STATE, this.Handle_CHANGE_STATE);
			// Cached once; Play indexes this list with the saved LastBet preference to get the
			// wager per payline, so that index must lie inside it.
			lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
			// Starts with the dialog hidden and stops any tracked sound.
			this.ClearEffects();
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		public void OnDestroy()
		{
			// Unregistering is skipped while the application quits; otherwise every handler this
			// object registered, including the CHANGE_STATE one, is removed.
			if (!GE2GameManager.isApplicationQuitting)
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
		}

		/// <summary>
		/// Reset this instance.
		/// </summary>
		public void Reset()
		{
			// Must run before a new Play after a skip, because Play returns at once while
			// skipPressed is true and only an OnSkip event changes it.
			skipPressed = false;
		}

		/// <summary>
		/// Play this instance.
		/// </summary>
		public override IEnumerator Play()
		{
			if (skipPressed)
			{
				yield break;
			}

			// A null result skips level selection, leaving only the music fade down and back up.
			SpinMetaDataModelStrategy metaDataSpinModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>(string.Empty, string.Empty, true);
			long totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);			
			GameObject fireworksEffectObject;


			// A zero or negative payout skips the whole celebration, waits one frame and goes
			// straight to the state-change dispatch.
			if (totalPayout > 0)
			{
				FadeMusic(MinimumMusicVolume);
				int lastBetIndex = PlayerPrefs.GetInt("LastBet", 0);
				long lastPaylineWager = lineBets[lastBetIndex].value;
				// winAmount is the payout as a multiple of the per-line wager: a payout of 500
				// with a wager of 10 gives 50, and decimal division keeps fractions, so 505 gives
				// 50.5. A zero wager throws DivideByZeroException.
				decimal winAmount = totalPayout / (decimal)lastPaylineWager;
							
				if ((metaDataSpinModel != null) && (metaDataSpinModel.WinCelebrationThresholds != null) && (metaDataSpinModel.WinCelebrationThresholds.Entries.Length > 0))
				{
					// The loop picks the threshold whose Max per payline is the smallest value
					// still strictly above winAmount; largestValue holds the lowest candidate so
					// far, floored. Example: Max values 1000 and 3000 on 20 paylines give 50 and
					// 150; a winAmount of 50 is not below 50, so the entry giving 150 is chosen.
					long largestValue = long.MaxValue;
					int largestValueIndex = -1;
					int count = metaDataSpinModel.WinCelebrationThresholds.Entries.Length;

					for (int i = 0; i < count; i++)
					{
						int numberOfPaylines = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.NumberOfPaylines;
						decimal comparisonValue = metaDataSpinModel.WinCelebrationThresholds.Entries[i].Max / (decimal)numberOfPaylines;

						if ((winAmount < comparisonValue) && (comparisonValue < largestValue))
						{
							largestValueIndex = i;
							largestValue = (long)Math.Floor(comparisonValue);
						}
					}

					// The index stays -1 when no threshold exceeds winAmount, which leads to the
					// error trace and no celebration.
					if ((0 <= largestValueIndex) && (largestValueIndex < metaDataSpinModel.WinCelebrationThresholds.Entries.Length))
					{
						string level = metaDataSpinModel.WinCelebrationThresholds.Entries[largestValueIndex].Level;
						// Level names carry a two-digit number at characters 4 and 5, so "Win_18"
						// gives 18 - 1 = 17; only Win_01 to Win_24 map into the 24-entry timing
						// arrays.
						int levelIndex = int.Parse(metaDataSpinModel.WinCelebrationThresholds.Entries[largestValueIndex].Level.Substring(4, 2))-1;
						float rollUpTime = RollUpLengths[levelIndex];
						float soundTime = SoundsLenghts[levelIndex];
						float currentTime;
						float targetTime;
						// Three tiers: up to Win_17 the roll-up and level sound start at once;
						// Win_18 to Win_21 first play HitP1 for 2.4 s; Win_22 to Win_24 first play
						// HitP2 for 1.9 s, and Win_24 also spawns fireworks. Roll-ups run as
						// separate coroutines alongside Play.
						switch (metaDataSpinModel.WinCelebrationThresholds.Entries[largestValueIndex].Level)
						{
							case "Win_01":
							case "Win_02":
							case "Win_03":
							case "Win_04":
							case "Win_05":
							case "Win_06":
							case "Win_07":
							case "Win_08":
							case "Win_09":
							case "Win_10":
							case "Win_11":
							case "Win_12":
							case "Win_13":
							case "Win_14":
							case "Win_15":
							case "Win_16":
							case "Win_17":
								StartCoroutine(ShowWinTextOverlay(totalPayout, rollUpTime));					
								PlaySoundEffect(level);
								break;
							case "Win_18":
							case "Win_19":
							case "Win_20":
							case "Win_21":
								PlaySoundEffect("HitP1");
								currentTime = Time.time;
								targetTime = currentTime + 2.4f;
								// Polling Time.time each frame, rather than waiting a fixed span,
								// lets a skip end the intro on the next frame.
								while (currentTime < targetTime && !skipPressed)
								{
									yield return null;
									currentTime = Time.time;
								}
								// The intro sound must be stopped before PlaySoundEffect(level),
								// because SoundToStop only remembers the most recent name.
								StopLastSoundEffect();
								StartCoroutine(ShowWinTextOverlay(totalPayout, rollUpTime));		
								PlaySoundEffect(level);
								break;
							case "Win_22":
							case "Win_23":
							case "Win_24":		

								PlaySoundEffect("HitP2");
								currentTime = Time.time;
								targetTime = currentTime + 1.9f;
								while (currentTime < targetTime && !skipPressed)
								{
									yield return null;
									currentTime = Time.time;
								}
								StopLastSoundEffect();
								StartCoroutine(ShowWinTextOverlay(totalPayout, rollUpTime));
								if (level == "Win_24")
								{
									// Play waits for the load. The object goes on the epic-win
									// clear list, so an OnSkip or a later ClearEpicWinEffects
									// destroys it.
									yield return GameObjectUtilities.BuildAndAnchorGameObject(BundleName, FireworksEffectPathName, (returnValue) =>
									{
										if (returnValue != null)
										{
											fireworksEffectObject = returnValue;
											AddObjectToEpicWinClearList(fireworksEffectObject);
										}
									}, NinePointAnchor.Location.MiddleCenter, Vector3.zero, GameObjectUtilities.LAYER.EFFECTS);
								}
								PlaySoundEffect(level);
								break;		
						}
						// Holds for the level sound's length. Every roll-up length is shorter than
						// its sound length, so the counter has reached the total before the chip
						// display updates.
						currentTime = Time.time;
						targetTime = currentTime + soundTime;
						while (currentTime < targetTime && !skipPressed)
						{
							yield return null;
							currentTime = Time.time;
						}
						EventManager.OnUpdateChipDisplay(true, true);
						StopLastSoundEffect();
						// Short sounds are padded to MinimumWinCelebrationTime: Win_01 lasts 0.996
						// s, so with the 2.1 s default the loop waits another 1.104 s.
						if (soundTime < MinimumWinCelebrationTime)
						{
							currentTime = Time.time;
							targetTime = currentTime + MinimumWinCelebrationTime - soundTime;
							while (currentTime < targetTime && !skipPressed)
							{
								yield return null;
								currentTime = Time.time;
							}
						}
					}
					else
					{
						Trace.TraceError("Index out of bound! largestValueIndex = " + largestValueIndex + " (limit=" + metaDataSpinModel.WinCelebrationThresholds.Entries.Length + ")");
					}
				}

				//This restores the saved music volume from the writable model
				float savedMusicVolume = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<float>("MusicVolume", 0);
				// Restores the volume stored as MusicVolume in the writable model, or 0 when it is
				// absent; this also runs after a skip.
				FadeMusic(savedMusicVolume);
			}
			else
			{
				yield return null;
			}

			// Only notify the event down chain if we haven't pressed a skip button during execution
			if (!string.IsNullOrEmpty(this.ChangeGameStateEventData) && !skipPressed)
			{
				// The string defaults to OnWinCelebrationComplete and can be replaced through
				// SetChangeGameStateEventData.
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_STATE, this.ChangeGameStateEventData);
			}
		}

		/// <summary>
		/// Shows the win text overlay.
		/// </summary>
		/// <returns>The win text overlay.</returns>
		/// <param name="totalPayout">Total payout.</param>
		/// <param name="duration">Roll up duration.</param>
		private IEnumerator ShowWinTextOverlay(long totalPayout, float duration)
		{
			// Without a dialog there is nothing to animate, so only the sounds and timing in Play
			// run.
			if (this.WinDialogObject == null)
			{
				yield break;
			}

			this.WinDialogObject.SetActive(true);
			// Requires a direct child named WinAmount; ClearEffects hides the same child.
			GameObject textObject = WinDialogObject.transform.Find("WinAmount").gameObject;
			textObject.SetActive(true);
			textObject.GetComponent<tk2dTextMesh>().text = "0";
			textObject.transform.localScale *= .01f;
			textObject.transform.scaleTo(.5f, 2.5f, false);
			long growingTotal = 0;
			float timeElapsed = 0;
			while ((timeElapsed < duration)&&!skipPressed)
			{
				timeElapsed += Time.deltaTime;
				// Mathf.Lerp clamps its fraction to 0..1, so the shown value never passes
				// totalPayout; with 1000 over 0.4 s, the counter shows 500 after 0.2 s. The float
				// math can round large totals during the roll.
				growingTotal = (long)(Mathf.Lerp(0, totalPayout, (timeElapsed / (duration))));
				SetText(textObject, NumberFormatter.FormatNumber(growingTotal, NumberFormatter.FORMATTING.COMMAS_ONLY, 2), 1.0f);
				yield return null;
			}

			// Writing the exact total after the loop covers a skip, a zero duration and float
			// rounding.
			SetText(textObject, NumberFormatter.FormatNumber(totalPayout, NumberFormatter.FORMATTING.COMMAS_ONLY, 2), 1.0f);
		}

		/// <summary>
		/// Sets the text.
		/// </summary>
		/// <param name="textObject">Text object.</param>
		/// <param name="value">Value.</param>
		/// <param name="scale">Scale.</param>
		private void SetText(GameObject textObject, string value, float scale)
		{
			tk2dTextMesh textMesh = textObject.GetComponent<tk2dTextMesh>();
			textMesh.scale = new Vector3(1, 1, 1) * scale;
			tk2dTextMeshUtils.SetText(textMesh, value);
		}
		/// <summary>
		/// Plays the sound effect.
		/// </summary>
		/// <param name="soundName">Sound name.</param>
		protected void PlaySoundEffect(string soundName)
		{
			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			eventData.SoundName = soundName;
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);

			SoundToStop = soundName; // this must be assigned after the sound event has been dispatched so the sound is stopped in the right order
		}

		/// <summary>
		/// Stops the last sound effect.
		/// </summary>
		protected void StopLastSoundEffect()
		{
			// Only the last name passed to PlaySoundEffect is stopped, and it is not cleared
			// afterwards, so a second call dispatches another stop for the same sound.
			if (SoundToStop != "")
			{
				SoundEventData eventData = new SoundEventData();
				eventData.Handler = SoundEventData.SoundEventHandler.StopSoundEffect;
				eventData.SoundName = SoundToStop;
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
			}
		}

		/// <summary>
		/// Fades the music.
		/// </summary>
		/// <param name="volume">Volume.</param>
		protected void FadeMusic(float volume)
		{
			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.FadeMusic;
			eventData.Volume = volume;
			// The same MusicFadeDuration applies to fading down before a celebration and back up
			// after it.
			eventData.FadeOutDuration = MusicFadeDuration;
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
		}

		/// <summary>
		/// Clears the effects.
		/// </summary>
		public override void ClearEffects()
		{
			StopLastSoundEffect();

			if (this.WinDialogObject != null)
			{
                this.WinDialogObject.transform.Find("WinAmount").gameObject.SetActive(false);
				this.WinDialogObject.SetActive(false);
			}
		}

		/// <summary>
		/// Clears the epic win effects.
		/// </summary>
		public override void ClearEpicWinEffects()
		{
			// Entries may already be destroyed, and Unity's overloaded null check skips those.
			// After destroying, the list is replaced rather than cleared.
			if (objectClearList != null)
			{
				foreach (GameObject gameObject in objectClearList)
				{
					if (gameObject != null)
					{
						GameObject.Destroy(gameObject);
					}
				}
				objectClearList = new List<GameObject>();
			}
		}

		/// <summary>
		/// Adds to epic win clear list.
		/// </summary>
		/// <param name="objectToAdd">Object to add.</param>
		protected void AddObjectToEpicWinClearList(GameObject objectToAdd)
		{
			if (objectToAdd != null)
			{
				objectClearList.Add(objectToAdd);
			}
		}

		/// <summary>
		/// Sets the change game state event data.
		/// </summary>
		/// <param name="parameters">Parameters.</param>
		public void SetChangeGameStateEventData(string[] parameters)
		{
			// An empty array keeps the current event data.
			if (parameters.Length > 0)
			{
				this.ChangeGameStateEventData = parameters[0];
			}
		}

		/// <summary>
		/// Handles the change state event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		protected void Handle_CHANGE_STATE(object eventData)
		{
			// Any other CHANGE_STATE payload, including a non-string one, is ignored. On a skip
			// the flag stops Play's loops on their next frame, and the dialog, last sound and
			// fireworks are removed at once.
			if (eventData as string == "OnSkip")
			{
				skipPressed = true;
				ClearEffects();
				ClearEpicWinEffects();
			}
		}
	}
}
