/*
 * Runs the win celebration for a spin. It reads the processed total win and a win-threshold tier
 * from two named models and registers a chip claim. It then plays a tier-specific sequence of
 * sounds, music ducking, a counting win text and, for the top tiers, a fireworks effect. Play
 * drives this as a coroutine and starts the count-up alongside it. The playing sounds, the saved
 * music volume, the spawned effects and the pending claim are held in fields, so ClearEffects,
 * ClearEpicWinEffects and CleanUp can undo them when a celebration is cut short. Init calls
 * CleanUp so each run starts from empty state.
 */
namespace GameEngine2.Strategies
{
	#region using
	using GameEngine2;
	using GameEngine2.ModelStrategies;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	#endregion

	public class K3WinCelebrationStrategy : AGarvetraWinCelebrationStrategy
	{
		#region var
		/// <summary>
		/// A negative value while hasChipsToClaim is set makes ClaimChipsIfAny refresh the chip
		/// display instead of claiming by id.
		/// </summary>
		private int claimID = -1;
		private bool hasChipsToClaim = false;
		protected bool isRollingUp = false;
		protected float minimumMusicVolume;
		protected List<GameObject> objectClearList = new List<GameObject>();

		//So SD doesn't need to stretch audio
		private float[] soundsLengths = new float[] { 0.996f, 1.068f, 1.392f, 1.5f, 1.932f, 2.544f, 3.768f, 4.380f, 4.74f, 6.288f, 8.340f, 11.472f, 14.172f, 17.268f, 20.580f, 23.568f, 25.98f, 28.86f, 33.036f, 34.08f, 37.5f, 55.644f, 55.644f, 55.644f };
		/// <summary>
		/// Roll-up durations in seconds, indexed like soundsLengths by tier number minus one. Both
		/// arrays hold 24 entries, so tiers Win_01 to Win_24 fall in range.
		/// </summary>
		private float[] rollUpLengths = new float[] { 0.4f, 0.7f, 1.02f, 1.16f, 1.52f, 2.14f, 2.96f, 3.8f, 4.0f, 5.8f, 7.73f, 10.55f, 13.200f, 16.70f, 20.050f, 22.9f, 25.35f, 27.86f, 31.6f, 32.96f, 36.38f, 55.2f, 55.2f, 55.2f };
		protected List<string> soundsPlaying = new List<string>();
		/// <summary>
		/// A value of -1 marks that no music volume is saved for restoring.
		/// </summary>
		protected float savedMusicVolume = -1f;

		protected string bundleName = "_games/commonkonami";
		protected string fireworksEffectPathName = "FX/GarvetraFireworksCelebration02";
		protected float hideTextDelay = 0.6f;
		protected float updateChipsDelay = 2.0f;
		protected string winThresholdModelName = "GarvetraWinThresholdModelStrategy";
		protected string totalWinModelName = "GarvetraTotalWinModelStrategy";
		#endregion var

		#region init
		public K3WinCelebrationStrategy()
			: base()
		{
		}

		public override void Init()
		{
			CleanUp();
		}

		/// <summary>
		/// Settles any earlier pending claim first, so at most one claim is pending at a time.
		/// </summary>
		private void AddChipsClaim(long totalWin)
		{
			ClaimChipsIfAny();

			claimID = (int)(ViewManager.GetInstance().GetMainView().AddChipClaim(totalWin));
			hasChipsToClaim = true;
		}

		private void ClaimChipsIfAny()
		{
			if (hasChipsToClaim)
			{
				if (claimID < 0)
				{
					EventManager.OnUpdateChipDisplay(true, true);
				}
				else
				{
					EventManager.OnClaimChips(claimID, false);
				}

				claimID = -1;
				hasChipsToClaim = false;
			}
		}

		/// <summary>
		/// Shows the win dialog, shrinks the amount text (or its parent, for TextMeshPro) to 1% and
		/// tweens it back up, then counts from 0 to totalPayout over duration. Mathf.Lerp clamps
		/// and works in float, so the count cannot overshoot, but large sums lose precision. The
		/// final SetText therefore writes the exact value. Example: with totalPayout 1000 and
		/// duration 2, the text shows 250 after 0.5 s.
		/// </summary>
		private IEnumerator ShowWinTextOverlay(long totalPayout, float duration)
		{
			if (WinDialogObject == null)
			{
				yield break;
			}


			WinDialogObject.SetActive(true);
			// The amount text sits either directly under the dialog or inside a WinAmountContainer
			// child.
			Transform textObject = WinDialogObject.transform.Find("WinAmount");
			if (textObject == null)
			{
				textObject = WinDialogObject.transform.Find("WinAmountContainer");
				textObject = textObject.transform.Find("WinAmount");
			}
			textObject.gameObject.SetActive(true);

			if (textObject.GetComponent<tk2dTextMesh>() != null)
			{
				textObject.GetComponent<tk2dTextMesh>().text = "0";
				textObject.transform.localScale = textObject.transform.localScale * 0.01f; //Scale down text
				textObject.transform.scaleTo(0.5f, 2.5f, false); //Rapidly scale up text
			}
			else if (textObject.GetComponent<TMPro.TextMeshPro>() != null)
			{
				textObject.GetComponent<TMPro.TextMeshPro>().text = "0";

				textObject.parent.transform.localScale = textObject.parent.transform.localScale * 0.01f; //Scale down text
				textObject.parent.transform.scaleTo(0.2f, 1f, false); //Rapidly scale up text
			}

			long growingTotal = 0;
			float timeElapsed = 0;
			while (timeElapsed < duration)
			{
				timeElapsed += Time.deltaTime;
				growingTotal = (long)Mathf.Lerp(0, totalPayout, timeElapsed / duration);
				SetText(textObject.gameObject, NumberFormatter.FormatNumber(growingTotal, NumberFormatter.FORMATTING.COMMAS_ONLY, 2), 1);
				yield return null;
			}

			SetText(textObject.gameObject, NumberFormatter.FormatNumber(totalPayout, NumberFormatter.FORMATTING.COMMAS_ONLY, 2), 1);
		}

		private void HideWinDialog()
		{
			if (WinDialogObject != null)
			{
				Transform textObject = WinDialogObject.transform.Find("WinAmount");
				if (textObject == null)
				{
					textObject = WinDialogObject.transform.Find("WinAmountContainer");
					textObject = textObject.transform.Find("WinAmount");
				}
				textObject.gameObject.SetActive(false);

				WinDialogObject.SetActive(false);
			}
		}

		/// <summary>
		/// tk2d text gets its mesh scale set. TextMeshPro text gets its parent scaled and all
		/// commas stripped, so 1,250 shows as 1250.
		/// </summary>
		private void SetText(GameObject textObject, string value, float scale)
		{
			if (textObject.GetComponent<tk2dTextMesh>() != null)
			{
				tk2dTextMesh textMesh = textObject.GetComponent<tk2dTextMesh>();
				textMesh.scale = new Vector3(1, 1, 1) * scale;
				textMesh.SetText(value);
			}
			else if (textObject.GetComponent<TMPro.TextMeshPro>() != null)
			{
				textObject.transform.parent.localScale = new Vector3(1, 1, 1) * scale;
				value = new string(value.Where(c => c != ',').ToArray());
				textObject.GetComponent<TMPro.TextMeshPro>().text = value;
			}
		}

		/// <summary>
		/// Names are recorded so StopSoundEffects can stop every effect started through here.
		/// </summary>
		protected void PlaySoundEffect(string soundName)
		{
			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			eventData.SoundName = soundName;
			GameEngine2.GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, eventData);

			soundsPlaying.Add(soundName);
		}

		protected void StopSoundEffects()
		{
			foreach (var s in soundsPlaying)
			{
				SoundEventData eventData = new SoundEventData();
				eventData.Handler = SoundEventData.SoundEventHandler.StopSoundEffect;
				eventData.SoundName = s;
				GameEngine2.GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, eventData);
			}

			soundsPlaying.Clear();
		}

		/// <summary>
		/// Saves the current MusicVolume from the writable model (0 if absent) before dispatching a
		/// one-second fade to volume.
		/// </summary>
		protected void FadeMusic(float volume)
		{
			savedMusicVolume = GameEngine2.GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<float>("MusicVolume", 0.0f);

			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.FadeMusic;
			eventData.Volume = volume;
			eventData.FadeOutDuration = 1;
			GameEngine2.GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, eventData);
		}

		/// <summary>
		/// FadeMusic overwrites savedMusicVolume with the current volume, so the reset to -1 must
		/// come after the call. Otherwise a later restore would fade again.
		/// </summary>
		protected void RestoreMusicVolume()
		{
			if (savedMusicVolume >= 0)
			{
				FadeMusic(savedMusicVolume);
				savedMusicVolume = -1;
			}
		}


		/// <summary>
		/// Objects added here are destroyed by ClearEpicWinEffects. Null is ignored.
		/// </summary>
		protected void AddObjectToEpicWinClearList(GameObject objectToAdd)
		{
			if (objectToAdd != null)
			{
				objectClearList.Add(objectToAdd);
			}
		}
		#endregion init

		#region Getters/Setter
		public GameObject WinDialogObject
		{
			get;
			set;
		}

		public override string BundleName
		{
			get { return bundleName; }
			set { bundleName = value; }
		}

		public override string FireworksEffectPathName
		{
			get { return fireworksEffectPathName; }
			set { fireworksEffectPathName = value; }
		}

		public override float HideTextDelay
		{
			get { return hideTextDelay; }
			set { hideTextDelay = value; }
		}

		public override float UpdateChipsDelay
		{
			get { return updateChipsDelay; }
			set { updateChipsDelay = value; }
		}

		public float MinimumMusicVolume
		{
			get { return minimumMusicVolume; }
			set { minimumMusicVolume = value; }
		}

		public override string WinThresholdModelName
		{
			get { return winThresholdModelName; }
			set { winThresholdModelName = value; }
		}

		public override string TotalWinModelName
		{
			get { return totalWinModelName; }
			set { totalWinModelName = value; }
		}
		#endregion Getters/Setter

		#region IWinCelebrationStrategy
		/// <summary>
		/// With a positive total win, Play registers the claim and then looks up the tier. The tier
		/// string's fifth and sixth characters give the index: Win_07 parses 07, giving index 6, a
		/// roll-up of 2.96 s and a wait of 3.768 + 0.5 s. Count-ups are started, not yielded, so
		/// Play's own timing follows the sound length. After that and a further 2 s, the dialog
		/// hides and the claim is settled. A zero win skips all of this.
		/// </summary>
		public override IEnumerator Play()
		{
			isRollingUp = false;
			GarvetraWinThresholdModelStrategy winThresholdModel = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GarvetraWinThresholdModelStrategy>(WinThresholdModelName, string.Empty, true);
			GarvetraTotalWinModelStrategy totalWinModel = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GarvetraTotalWinModelStrategy>(TotalWinModelName, string.Empty, true);

			long totalWin = totalWinModel.ProcessedTotalWin;

			if (totalWin > 0)
			{
				AddChipsClaim(totalWin);

				if (winThresholdModel != null && !String.IsNullOrEmpty(winThresholdModel.WinThreshold))
				{
					string level = winThresholdModel.WinThreshold;

					int levelIndex = int.Parse(level.Substring(4, 2)) - 1;

					if (levelIndex < rollUpLengths.Length && levelIndex < soundsLengths.Length)
					{
						// Marks the celebration active. IsDoneRollingUp returns this flag, which
						// Play clears at its end and CleanUp clears early.
						isRollingUp = true;
						float rollUpTime = rollUpLengths[levelIndex];
						float soundTime = soundsLengths[levelIndex];

						// Tiers 01–09 count up with their sound. Tiers 10–19 also duck the music.
						// Tiers 20–22 duck the music, play HitP1 and wait 2.4 s before counting.
						switch (level)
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

								//Start rolling up win and play sound
								StartCoroutine(ShowWinTextOverlay(totalWin, rollUpTime));
								PlaySoundEffect(level);

								break;
							case "Win_10":
							case "Win_11":
							case "Win_12":
							case "Win_13":
							case "Win_14":
							case "Win_15":
							case "Win_16":
							case "Win_17":
							case "Win_18":
							case "Win_19":

								//Lower music
								FadeMusic(MinimumMusicVolume);
								StartCoroutine(ShowWinTextOverlay(totalWin, rollUpTime));
								PlaySoundEffect(level);
								break;
							case "Win_20":
							case "Win_21":
							case "Win_22":
								//Lower music
								FadeMusic(MinimumMusicVolume);

								PlaySoundEffect("HitP1");

								yield return new WaitForSeconds(2.4f);

								StartCoroutine(ShowWinTextOverlay(totalWin, rollUpTime));
								PlaySoundEffect(level);
								break;
							case "Win_23":
								break;
							case "Win_24":
								break;
							default:
								break;
						}

						// Tiers 23 and 24 do nothing in the switch and come here instead. The
						// fireworks prefab is loaded, centred on the shadow-buffer layer and
						// tracked for removal. The music then ducks, Rumble and HitP2 play, and
						// counting starts 1.9 s later.
						if (level == "Win_23" ||
							level == "Win_24")
						{
							GameObject fireworksEffectObject = null;
							yield return GameObjectUtilities.BuildAndAnchorGameObject(
								BundleName,
								FireworksEffectPathName,
								(returnValue) =>
								{
									if (returnValue != null)
									{
										fireworksEffectObject = returnValue;
										AddObjectToEpicWinClearList(fireworksEffectObject);
									}
								},
								NinePointAnchor.Location.Center,
								default(Vector3),
								GameObjectUtilities.LAYER.SHADOW_BUFFER
							);

							//Lower music
							FadeMusic(MinimumMusicVolume);
							PlaySoundEffect("Rumble");
							PlaySoundEffect("HitP2");
							yield return new WaitForSeconds(1.9f);
							StartCoroutine(ShowWinTextOverlay(totalWin, rollUpTime));
							PlaySoundEffect(level);

						}

						// Waits out the tier's sound plus half a second, then removes the
						// fireworks and brings the music back.
						yield return new WaitForSeconds(soundTime + 0.5f);
						ClearEpicWinEffects();
						RestoreMusicVolume();
					}
					else
					{
						// Reached for tier numbers above 24. The dialog still waits and hides, and
						// the claim is still settled below.
						PSLog.LogError("Index out of bound! Unknown win threshold.", true, false);
					}
				}

				yield return new WaitForSeconds(2.0f);
				HideWinDialog();

				ClaimChipsIfAny();
			}
			isRollingUp = false;
		}

		/// <summary>
		/// Stops the recorded sounds, restores the music and hides the dialog, but leaves the claim
		/// and any spawned effects alone.
		/// </summary>
		public override void ClearEffects()
		{
			StopSoundEffects();
			RestoreMusicVolume();
			HideWinDialog();
		}

		public override void ClearEpicWinEffects()
		{
			if (objectClearList != null)
			{
				foreach (var obj in objectClearList)
				{
					if (obj != null)
					{
						GameObject.Destroy(obj);
					}
				}

				objectClearList.Clear();
			}
		}

		#endregion IWinCelebrationStrategy

		#region IGarvetraWinThreshold
		/// <summary>
		/// Settles any pending claim before StopAllCoroutines halts Play and the count-up, so an
		/// interrupted celebration still claims its chips.
		/// </summary>
		public override void CleanUp()
		{
			isRollingUp = false;
			ClaimChipsIfAny();
			ClearEffects();
			ClearEpicWinEffects();
			StopAllCoroutines();
		}

		public override bool IsDoneRollingUp()
		{
			return isRollingUp;
		}
		#endregion IGarvetraWinThreshold
	}
}
