/*
 * Plays a tiered chip-win celebration after a spin. Play turns the total payout into a multiple of
 * the player's last line wager, picks the nearest spin-metadata threshold above it, and runs one
 * of four tier coroutines (small, medium, huge, epic). Each tier builds effect objects from the
 * asset bundle and records them in a clear list. It then scales in the win text, asks the gamble
 * manager whether to offer a gamble, raises start and end events, doobers chips, refreshes the
 * chip display, and destroys its effects unless a gamble was triggered. Init must run before Play,
 * because Play indexes lineBets. Epic text and fireworks are kept apart and are destroyed only by
 * ClearEpicWinEffects.
 */
namespace GameEngine2.Strategies
{
	using UnityEngine;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using static GameEngine2.GameEvents;
	using GameEngine2.ModelStrategies;
	using DorveRo.Meta.Gamble;
	using DorveRo.Segmentation;
	
	/// <summary>
	/// The fields are tuning values exposed through pass-through properties. The coroutines read
	/// them through those properties, so changes made by a configurer after construction take
	/// effect on the next celebration.
	/// </summary>
	public class WinCelebrationStrategy : AWinCelebrationStrategy
	{
		/// <summary>
		/// These three constants form the local offset of the gamble button from the win-text
		/// object it is anchored to; CheckGambleTrigger passes them on.
		/// </summary>
		protected const float GAMBLE_BUTTON_X_POS = 0.0f;
		protected const float GAMBLE_BUTTON_Y_POS = -420.0f;
		protected const float GAMBLE_BUTTON_Z_POS = -250.0f;

		/// <summary>
		/// Filled by Init from the game manager's line-bet unlocks. Play indexes it with the saved
		/// "LastBet" index and reads each entry's value as the per-line wager.
		/// </summary>
		protected List<MetaInfoUnlock>      lineBets;
		/// <summary>
		/// When null, the medium, huge and epic tiers skip the chip doober animation and the waits
		/// that go with it.
		/// </summary>
		protected AChipDoobersStrategy      chipDoobersStrategy;
		/// <summary>
		/// Holds objects built during a celebration for ClearEffects to destroy. ClearEffects swaps
		/// in a new list afterwards instead of clearing this one.
		/// </summary>
		protected List<GameObject>          objectClearList = new List<GameObject>();
		/// <summary>
		/// Receives only the epic win text and the fireworks, so ClearEffects leaves them on screen
		/// until ClearEpicWinEffects is called.
		/// </summary>
		protected List<GameObject>          epicWinObjectClearList = new List<GameObject>();
		
		protected string                    chipWinSmallSoundName = "ChipWinSmall";
		protected string                    chipWinMediumSoundName = "ChipWinMedium";
		protected string                    chipWinHugeSoundName = "ChipWinHuge";
		protected string                    chipWinEpicSoundName = "ChipWinEpic";
		protected string                    epicWindowAppearSoundName = "EpicWindowAppear";
		protected string                    bundleName = "main";
		protected string                    smallWinExplosionEffectPathName = "prefabs/widgets/ChipExplosionSmall";
		protected string                    smallWinTextEffectPathName = "prefabs/widgets/ChipWinSmall";
		protected string                    mediumWinExplosionEffectPathName = "prefabs/widgets/ChipExplosionMedium";
		protected string                    mediumWinTextEffectPathName = "prefabs/widgets/ChipWinMedium";
		protected string                    hugeWinExplosionEffectPathName = "prefabs/widgets/ChipExplosionHuge";
		protected string                    hugeWinTextEffectPathName = "prefabs/widgets/ChipWinHuge";
		protected string                    epicWinExplosionEffectPathName = "prefabs/widgets/ChipExplosionEpic";
		protected string                    epicWinTextEffectPathName = "prefabs/widgets/ChipWinEpic";
		/// <summary>
		/// No initializer, so chip doober positions sit at z 0 unless a configurer sets this.
		/// </summary>
		protected float                     chipDoobersZ;
		/// <summary>
		/// The text and chip z offsets are applied as local z on the built objects after anchoring.
		/// The chip effect (-110) is placed 10 units further along negative z than the text (-100).
		/// </summary>
		protected float                     textEffectZOffset = -100.0f;
		protected float                     chipEffectZOffset = -110.0f;
		protected string                    chipWaterfallPathName = "prefabs/widgets/ChipWinWaterfall";
		protected string                    chipColliderPathName = "prefabs/widgets/Doober_Collider";
		protected string                    fireworksEffectPathName = "prefabs/widgets/ChipWinEpicFireWorks";
		protected float                     textEffectScaleDuration = 0.3f;
		protected float                     updateChipDisplayDuration = 1.0f;
		/// <summary>
		/// These four lists start empty. Play picks a random entry from the list of the chosen
		/// tier, so that list must hold at least one name: Random.Range(0, 0) returns 0, and
		/// indexing an empty list throws.
		/// </summary>
		protected List<string>				smallWinSoundNames = new List<string>();
		protected List<string>				mediumWinSoundNames = new List<string>();
		protected List<string>				largeWinSoundNames = new List<string>();
		protected List<string>				epicWinSoundNames = new List<string>();
		/// <summary>
		/// The doober multipliers are fractions of the world width and height. With a world width
		/// of 1000, the huge tier's two doober points sit 200 units left and right of centre.
		/// </summary>
		protected float						chipDoobersXOffsetMultiplier = 0.2f;
		protected float						chipDoobersYOffsetMultiplier = 0.45f;
		protected float						chipWaterfallZ = 320.0f;
		protected float						chipColliderYOffset = 80.0f;
		protected float						chipColliderYOffsetMultiplier = 0.5f;
		protected float						chipColliderZ = 75.0f;
		/// <summary>
		/// Chip counts handed to DooberChips for each tier. The small tier doobers no chips at all.
		/// </summary>
		protected int						mediumChipsToDoober = 5;
		protected int						hugeChipsToDoober = 10;
		protected int						epicChipsToDoober = 10;
		/// <summary>
		/// Used only when a chip doober strategy is set; it gives the started doober coroutine time
		/// to run before the text is hidden.
		/// </summary>
		protected float						hideTextDelay = 0.6f;
		protected float						updateChipsDelay = 2f;
		protected float						hugeWinTextDuration = 0.5f;
		protected float						epicWinTextDuration = 0.5f;
		protected float						hugeChipWaterfallEmissionRate = 75.0f;
		protected float						epicChipWaterfallEmissionRate = 100.0f;
		protected float						chipWaterfallDuration = 2.0f;
		/// <summary>
		/// No initializer, so it defaults to 0. It matters only when enableMusicFading is true.
		/// </summary>
		protected float						minimumMusicVolume;
		protected float						musicFadeDuration = 1.0f;
		/// <summary>
		/// Defaults to false, which makes FadeMusic dispatch nothing.
		/// </summary>
		protected bool						enableMusicFading;
		
		public WinCelebrationStrategy()
		{
		}
		
		/// <summary>
		/// Caches the line-bet unlock list that Play uses to turn the saved bet index into a wager.
		/// </summary>
		public override void		Init()
		{
			lineBets = GameEngine2.GE2GameManager.GetInstance().GetLineBetUnlocks();
		}
		
		public override AChipDoobersStrategy ChipDoobersStrategy
		{
			get
			{
				return chipDoobersStrategy;
			}
			set
			{
				chipDoobersStrategy = value;
			}
		}
		
		/// <summary>
		/// Like the surrounding overrides, this property reads and writes its backing field
		/// directly, with no validation.
		/// </summary>
		public override string ChipWinSmallSoundName
		{
			get
			{ 
				return chipWinSmallSoundName;
			} 
			set 
			{ 
				chipWinSmallSoundName = value; 
			} 
		}
		public override string ChipWinMediumSoundName
		{ 
			get 
			{ 
				return chipWinMediumSoundName;
			} 
			set 
			{ 
				chipWinMediumSoundName = value; 
			} 
		} 
		public override string ChipWinHugeSoundName
		{ 
			get 
			{ 
				return chipWinHugeSoundName;
			} 
			set 
			{ 
				chipWinHugeSoundName = value; 
			} 
		} 
		public override string ChipWinEpicSoundName
		{ 
			get 
			{ 
				return chipWinEpicSoundName;
			} 
			set 
			{ 
				chipWinEpicSoundName = value; 
			} 
		} 
		public override string EpicWindowAppearSoundName
		{ 
			get 
			{ 
				return epicWindowAppearSoundName;
			} 
			set 
			{ 
				epicWindowAppearSoundName = value; 
			} 
		} 
		public override string BundleName
		{ 
			get 
			{ 
				return bundleName;
			} 
			set 
			{ 
				bundleName = value; 
			} 
		} 
		public override string SmallWinExplosionEffectPathName
		{ 
			get 
			{ 
				return smallWinExplosionEffectPathName;
			} 
			set 
			{ 
				smallWinExplosionEffectPathName = value; 
			} 
		} 
		public override string SmallWinTextEffectPathName
		{ 
			get 
			{ 
				return smallWinTextEffectPathName;
			} 
			set 
			{ 
				smallWinTextEffectPathName = value; 
			} 
		} 
		public override string MediumWinExplosionEffectPathName
		{ 
			get 
			{ 
				return mediumWinExplosionEffectPathName;
			} 
			set 
			{ 
				mediumWinExplosionEffectPathName = value; 
			} 
		} 
		public override string MediumWinTextEffectPathName
		{ 
			get 
			{ 
				return mediumWinTextEffectPathName;
			} 
			set 
			{ 
				mediumWinTextEffectPathName = value; 
			} 
		} 
		public override string HugeWinExplosionEffectPathName
		{ 
			get 
			{ 
				return hugeWinExplosionEffectPathName;
			} 
			set 
			{ 
				hugeWinExplosionEffectPathName = value; 
			} 
		} 
		public override string HugeWinTextEffectPathName
		{ 
			get 
			{ 
				return hugeWinTextEffectPathName;
			} 
			set 
			{ 
				hugeWinTextEffectPathName = value; 
			} 
		} 
		public override string EpicWinExplosionEffectPathName
		{ 
			get 
			{ 
				return epicWinExplosionEffectPathName;
			} 
			set 
			{ 
				epicWinExplosionEffectPathName = value; 
			} 
		}
		public override string EpicWinTextEffectPathName
		{ 
			get 
			{ 
				return epicWinTextEffectPathName;
			} 
			set 
			{ 
				epicWinTextEffectPathName = value; 
			} 
		} 
		public override float ChipDoobersZ
		{ 
			get 
			{ 
				return chipDoobersZ;
			} 
			set 
			{ 
				chipDoobersZ = value; 
			} 
		}
		public override float TextEffectZOffset
		{ 
			get 
			{ 
				return textEffectZOffset;
			} 
			set 
			{ 
				textEffectZOffset = value; 
			} 
		} 
		public override float ChipEffectZOffset
		{ 
			get 
			{ 
				return chipEffectZOffset;
			} 
			set 
			{ 
				chipEffectZOffset = value; 
			} 
		} 
		public override string ChipWaterfallPathName
		{ 
			get 
			{ 
				return chipWaterfallPathName;
			} 
			set 
			{ 
				chipWaterfallPathName = value; 
			} 
		} 
		public override string ChipColliderPathName
		{ 
			get 
			{ 
				return chipColliderPathName;
			} 
			set 
			{ 
				chipColliderPathName = value; 
			} 
		} 
		public override string FireworksEffectPathName
		{ 
			get 
			{ 
				return fireworksEffectPathName;
			} 
			set 
			{ 
				fireworksEffectPathName = value; 
			} 
		} 
		public override float TextEffectScaleDuration
		{ 
			get 
			{ 
				return textEffectScaleDuration;
			} 
			set 
			{ 
				textEffectScaleDuration = value; 
			} 
		} 
		public override float UpdateChipDisplayDuration
		{ 
			get 
			{ 
				return updateChipDisplayDuration;
			} 
			set 
			{ 
				updateChipDisplayDuration = value; 
			} 
		}
		public override List<string> SmallWinSoundNames
		{ 
			get 
			{ 
				return smallWinSoundNames;
			} 
			set 
			{ 
				smallWinSoundNames = value; 
			} 
		}
		public override List<string> MediumWinSoundNames
		{ 
			get 
			{ 
				return mediumWinSoundNames;
			} 
			set 
			{ 
				mediumWinSoundNames = value; 
			} 
		}
		public override List<string> LargeWinSoundNames
		{ 
			get 
			{ 
				return largeWinSoundNames;
			} 
			set 
			{ 
				largeWinSoundNames = value; 
			} 
		}
		public override List<string> EpicWinSoundNames
		{ 
			get 
			{ 
				return epicWinSoundNames;
			} 
			set 
			{ 
				epicWinSoundNames = value; 
			} 
		}  
		public override float ChipDoobersXOffsetMultiplier
		{ 
			get 
			{ 
				return chipDoobersXOffsetMultiplier;
			} 
			set 
			{ 
				chipDoobersXOffsetMultiplier = value; 
			} 
		}  
		public override float ChipDoobersYOffsetMultiplier
		{ 
			get 
			{ 
				return chipDoobersYOffsetMultiplier;
			} 
			set 
			{ 
				chipDoobersYOffsetMultiplier = value; 
			} 
		}
		public override float ChipWaterfallZ
		{ 
			get 
			{ 
				return chipWaterfallZ;
			} 
			set 
			{ 
				chipWaterfallZ = value; 
			} 
		}
		public override float ChipColliderYOffset
		{ 
			get 
			{ 
				return chipColliderYOffset;
			} 
			set 
			{ 
				chipColliderYOffset = value; 
			} 
		}
		public override float ChipColliderYOffsetMultiplier
		{ 
			get 
			{ 
				return chipColliderYOffsetMultiplier;
			} 
			set 
			{ 
				chipColliderYOffsetMultiplier = value; 
			} 
		}
		public override float ChipColliderZ
		{ 
			get 
			{ 
				return chipColliderZ;
			} 
			set 
			{ 
				chipColliderZ = value; 
			} 
		} 
		public override int MediumChipsToDoober
		{ 
			get 
			{ 
				return mediumChipsToDoober;
			} 
			set 
			{ 
				mediumChipsToDoober = value; 
			} 
		}
		public override int HugeChipsToDoober
		{ 
			get 
			{ 
				return hugeChipsToDoober;
			} 
			set 
			{ 
				hugeChipsToDoober = value; 
			} 
		}
		public override int EpicChipsToDoober
		{ 
			get 
			{ 
				return epicChipsToDoober;
			} 
			set 
			{ 
				epicChipsToDoober = value; 
			} 
		}
		public override float HideTextDelay
		{ 
			get 
			{ 
				return hideTextDelay;
			} 
			set 
			{ 
				hideTextDelay = value; 
			} 
		}
		public override float UpdateChipsDelay
		{ 
			get 
			{ 
				return updateChipsDelay;
			} 
			set 
			{ 
				updateChipsDelay = value; 
			} 
		} 
		public override float HugeWinTextDuration
		{ 
			get 
			{ 
				return hugeWinTextDuration;
			} 
			set 
			{ 
				hugeWinTextDuration = value; 
			} 
		} 
		public override float EpicWinTextDuration
		{ 
			get 
			{ 
				return epicWinTextDuration;
			} 
			set 
			{ 
				epicWinTextDuration = value; 
			} 
		} 
		public override float HugeChipWaterfallEmissionRate
		{ 
			get 
			{ 
				return hugeChipWaterfallEmissionRate;
			} 
			set 
			{ 
				hugeChipWaterfallEmissionRate = value; 
			} 
		}
		public override float EpicChipWaterfallEmissionRate
		{ 
			get 
			{ 
				return epicChipWaterfallEmissionRate;
			} 
			set 
			{ 
				epicChipWaterfallEmissionRate = value; 
			} 
		}
		public override float ChipWaterfallDuration
		{ 
			get 
			{ 
				return chipWaterfallDuration;
			} 
			set 
			{ 
				chipWaterfallDuration = value; 
			} 
		}
		/// <summary>
		/// This property and the next two are not overrides; they exist only on this class and
		/// control FadeMusic.
		/// </summary>
		public float MinimumMusicVolume
		{ 
			get 
			{ 
				return minimumMusicVolume;
			}
			set 
			{
				minimumMusicVolume = value; 
			}
		}
		public float MusicFadeDuration
		{
			get 
			{ 
				return musicFadeDuration;
			}
			set 
			{ 
				musicFadeDuration = value; 
			}
		}
		public bool EnableMusicFading
		{
			get 
			{ 
				return enableMusicFading;
			}
			set 
			{ 
				enableMusicFading = value; 
			}
		}
		
		/// <summary>
		/// Does nothing beyond yielding one frame when the payout is zero or less. Otherwise it
		/// selects a tier and waits for the tier coroutine to finish. Only after that does it
		/// dispatch the celebration type and restore the music volume.
		/// </summary>
		public override IEnumerator		Play()
		{
			// Get the SpinMetaData Model
			SpinMetaDataModelStrategy		metaDataSpinModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>(string.Empty, string.Empty, true);
			// A missing "TotalPayout" element reads as 0, which takes the no-celebration branch.
			long							totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0);
			
			if (totalPayout > 0)
			{
				// The saved index defaults to 0 and must lie within lineBets; otherwise the list
				// indexer throws.
				int	lastBetIndex = PlayerPrefs.GetInt("LastBet", 0);
				long lastPaylineWager = this.lineBets[lastBetIndex].value;
				// Win multiple of the line wager, computed in decimal. For example, a payout of
				// 5000 on a line wager of 100 gives 50. A line wager of 0 makes the decimal
				// division throw.
				decimal winAmount = totalPayout / (decimal)lastPaylineWager;
				
				// Use the SpinMetaData model's WinCelebrationThresholds settings to see what kind of win it was
				// and then trigger the proper Win Celebration
				if ((metaDataSpinModel != null) && (metaDataSpinModel.WinCelebrationThresholds != null) && (metaDataSpinModel.WinCelebrationThresholds.Entries.Length > 0))
				{
					// First, find the lowest threshold that lies above the win amount
					long	largestValue = Int64.MaxValue;
					// Stays -1 when the win multiple is at or above every threshold. In that case
					// the error is logged, and no celebration, event or music fade takes place.
					int		largestValueIndex = -1;
					
					for (int i = 0; i < metaDataSpinModel.WinCelebrationThresholds.Entries.Length; ++i)
					{
						// Each threshold's Max is scaled by the game's base bet, so thresholds and
						// the win multiple are compared on the same scale. A base bet of 0 makes
						// the division throw.
						int baseBet = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.BaseBet;
						// Example: a Max of 2000 with a base bet of 100 gives 20, so a win
						// multiple of 15 falls under this threshold.
						decimal comparisonValue = metaDataSpinModel.WinCelebrationThresholds.Entries[i].Max / (decimal)baseBet;
						
						// Keeps the smallest ratio that is still above the win multiple. The kept
						// bound is floored, so a later threshold whose ratio has the same integer
						// part does not replace an earlier one.
						if ((winAmount < comparisonValue) && (comparisonValue < largestValue))
						{
							largestValueIndex = i;
							// Example: ratios 20.7 then 20.5 store 20 after the first. 20.5 < 20
							// is false, so the 20.7 entry stays selected.
							largestValue = (long)Math.Floor(comparisonValue);
						}
					}
					
					// Now play the win celebration defined by the particular level type
					int index = 0;
					string soundName = string.Empty;
					
					// The upper-bound check can only fail if the entries change during the loop,
					// since the loop itself only assigns indices within range.
					if ((largestValueIndex >= 0) && (largestValueIndex < metaDataSpinModel.WinCelebrationThresholds.Entries.Length))
					{
						// Lowers the music before the tier sound starts. Restoring it waits until
						// the whole tier coroutine has finished.
						FadeMusic(MinimumMusicVolume);
						
						// A level string other than the four cases plays nothing, but the type
						// event is still dispatched and the music is still restored.
						switch (metaDataSpinModel.WinCelebrationThresholds.Entries[largestValueIndex].Level)
						{
							case "SMALL":
								index = UnityEngine.Random.Range(0, SmallWinSoundNames.Count);
								soundName = SmallWinSoundNames[index];
								this.PlaySoundEffect(soundName);
								yield return StartCoroutine(this.coShowSmallWin(totalPayout));
								break;

							case "MEDIUM":
								index = UnityEngine.Random.Range(0, MediumWinSoundNames.Count);
								soundName = MediumWinSoundNames[index];
								this.PlaySoundEffect(soundName);
								yield return StartCoroutine(this.coShowMediumWin(totalPayout));
								break;
							
							case "HUGE":
								index = UnityEngine.Random.Range(0, LargeWinSoundNames.Count);
								soundName = LargeWinSoundNames[index];
								this.PlaySoundEffect(soundName);
								yield return StartCoroutine(this.coShowHugeWin(totalPayout));
								break;

							case "EPIC":
								index = UnityEngine.Random.Range(0, EpicWinSoundNames.Count);
								soundName = EpicWinSoundNames[index];
								this.PlaySoundEffect(soundName);
								yield return StartCoroutine(this.coShowEpicWin(totalPayout));
								break;
						}
						
						// Dispatched after the tier finishes, carrying the threshold's raw level
						// string.
						GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.WIN_CELEBRATION_TYPE, metaDataSpinModel.WinCelebrationThresholds.Entries[largestValueIndex].Level);
						
						// Restores the volume saved in the writable model. When no "MusicVolume"
						// element exists, this fades to 0.
						float savedMusicVolume = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<float>("MusicVolume", 0.0f);
						FadeMusic(savedMusicVolume);
					}
					else
					{
						Trace.TraceError("Index out of bound! largestValueIndex = " + largestValueIndex + " (limit=" + metaDataSpinModel.WinCelebrationThresholds.Entries.Length + ")");
					}
				}
			}
			else
			{
				// Yields one frame so the caller's coroutine still advances when there is no win.
				yield return null;
			}
		}
		
		/// <summary>
		/// The smallest tier: an explosion and the win text, the chip display refresh and a fixed
		/// wait. It has no doobers, no text hide-out and no analytics event.
		/// </summary>
		protected IEnumerator			coShowSmallWin(long totalWin)
		{
			GameObject  explosionEffectObject 	= null;
			GameObject  textEffectObject 		= null;
			bool		gambleTriggerReady		= false;
			
			
			// Create the Explosion Effect object
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.SmallWinExplosionEffectPathName,
				(GameObject returnValue) => 
				{
					// A failed build leaves explosionEffectObject null, and the celebration
					// continues without it.
					if (returnValue != null)
					{
						explosionEffectObject = returnValue;
						this.AddObjectToClearList(explosionEffectObject);
						// The object is set to local position (0, 0, ChipEffectZOffset), centred
						// on its anchor.
						explosionEffectObject.transform.localPosition = new Vector3(0.0f, 0.0f, this.ChipEffectZOffset);
					}
				}, NinePointAnchor.Location.MiddleCenter, Vector3.zero,
				GameObjectUtilities.LAYER.SORTED);
			
			// Create the Win Text Effect object
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.SmallWinTextEffectPathName, 
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						textEffectObject = returnValue;
						// Kept inactive until coWinShowText zeroes its scale and activates it, so
						// it never appears at full size before the scale-in.
						textEffectObject.SetActive(false);
						this.AddObjectToClearList(textEffectObject);
						// The text prefab must contain a child named "ChipWinAmount" with a
						// tk2dTextMesh. The amount is written in the formatter's short form with
						// two decimals.
						tk2dTextMesh textMesh = GameObjectUtils.GetChildGameObjectByName(textEffectObject, "ChipWinAmount").GetComponent<tk2dTextMesh>();
						tk2dTextMeshUtils.SetText(textMesh, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT, 2));
						textEffectObject.transform.localPosition = new Vector3(0.0f, 0.0f, this.TextEffectZOffset);
					}
				}, NinePointAnchor.Location.MiddleCenter, Vector3.zero,
				GameObjectUtilities.LAYER.SORTED);
			
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.START_WIN_CELEBRATION, "SMALL");
			
			// Without a text object there is no win sound, no scale-in and no gamble check, so
			// gambleTriggerReady stays false and the effects are cleared.
			if (textEffectObject != null)
			{
				this.PlaySoundEffect(this.ChipWinSmallSoundName);
				
				yield return StartCoroutine(this.coWinShowText(textEffectObject));
				
				// When the gamble manager reports a trigger, the effects are left in place, so the
				// text object that anchors the gamble button stays alive.
				gambleTriggerReady = CheckGambleTrigger(textEffectObject);
			}
			
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.END_WIN_CELEBRATION, "SMALL");
			
			EventManager.OnUpdateChipDisplay(true, true);
			// Waits for the display duration before clearing, so the effects stay visible while
			// the chip count updates.
			yield return new WaitForSeconds(this.UpdateChipDisplayDuration);

			if (!gambleTriggerReady)
			{
				this.ClearEffects();
			}
		}
		
		/// <summary>
		/// Same steps as the small tier, with three additions: one chip doober point below centre,
		/// a scale-out of the text before clearing, and a SLOT_WIN analytics event.
		/// </summary>
		protected IEnumerator			coShowMediumWin(long totalWin)
		{
			GameObject  explosionEffectObject = null;
			GameObject  textEffectObject = null;
			bool 		gambleTriggerReady = false;
			
			
			// Create the Explosion Effect object
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.MediumWinExplosionEffectPathName,
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						explosionEffectObject = returnValue;
						this.AddObjectToClearList(explosionEffectObject);
						explosionEffectObject.transform.localPosition = new Vector3(0.0f, 0.0f, this.ChipEffectZOffset);
					}
				}, NinePointAnchor.Location.MiddleCenter, Vector3.zero,
				GameObjectUtilities.LAYER.SORTED);
			
			// Create the Win Text Effect object
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.MediumWinTextEffectPathName, 
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						textEffectObject = returnValue;
						textEffectObject.SetActive(false);
						this.AddObjectToClearList(textEffectObject);
						tk2dTextMesh textMesh = GameObjectUtils.GetChildGameObjectByName(textEffectObject, "ChipWinAmount").GetComponent<tk2dTextMesh>();
						tk2dTextMeshUtils.SetText(textMesh, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT, 2));
						textEffectObject.transform.localPosition = new Vector3(0.0f, 0.0f, this.TextEffectZOffset);
					}
				}, NinePointAnchor.Location.MiddleCenter, new Vector3(0.0f, 0.0f, this.TextEffectZOffset),
				GameObjectUtilities.LAYER.SORTED);
			
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.START_WIN_CELEBRATION, "MEDIUM");
			
			if (textEffectObject != null)
			{
				this.PlaySoundEffect(this.ChipWinMediumSoundName);
				
				yield return StartCoroutine(this.coWinShowText(textEffectObject));
				
				gambleTriggerReady = CheckGambleTrigger(textEffectObject);
			}
			
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.END_WIN_CELEBRATION, "MEDIUM");
			
			// The single doober point is the screen centre lowered by a fraction of the world
			// height. For example, a height of 1000 at 0.45 gives 450 units below centre.
			Vector3[] positionList = {new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight *  this.ChipDoobersYOffsetMultiplier, this.ChipDoobersZ)};
			
			if (this.ChipDoobersStrategy != null)
			{
				// Started without being awaited, so the doober animation runs alongside the
				// following waits and text hide.
				StartCoroutine(this.ChipDoobersStrategy.DooberChips(positionList, MediumChipsToDoober));
				
				// Together with the later UpdateChipsDelay, this is the only time the doober
				// animation gets before the display refresh.
				yield return new WaitForSeconds(HideTextDelay);
			}
			
			if (textEffectObject != null)
			{
				// While a gamble is pending, the text stays at full scale, because it anchors the
				// gamble button.
				if (!gambleTriggerReady)
				{
					yield return StartCoroutine(this.coWinHideText(textEffectObject));
				}
			}
			
			// Only when doobers were started, this waits a further UpdateChipsDelay before the
			// chip display refreshes.
			if (this.ChipDoobersStrategy != null)
			{
				yield return new WaitForSeconds(UpdateChipsDelay);
			}
			
			EventManager.OnUpdateChipDisplay(true, true);

			if (!gambleTriggerReady)
			{
				this.ClearEffects();
			}

			var leanPlumManager = Singleton<LeanplumManager>.Instance;
			// This tier reports its size as "big" to the analytics tracker, with the game name and
			// the raw payout.
			Dictionary<string, object> parameters = new Dictionary<string, object>() { { "size", "big" }, { "game", GE2GameManager.GetInstance().GameName }, { "chips", totalWin } };
			leanPlumManager.Track(LeanplumEventId.SLOT_WIN, parameters);
		}
		
		/// <summary>
		/// Extends the medium flow. After the text appears, it holds for HugeWinTextDuration, then
		/// adds a chip waterfall and a collider below it and runs the waterfall emitter. It doobers
		/// from two points and reports "huge".
		/// </summary>
		protected IEnumerator			coShowHugeWin(long totalWin)
		{
			GameObject					explosionEffectObject = null;
			GameObject					textEffectObject = null;
			GameObject					particlesEffectObject = null;
			GameObject					colliderViewer = null;
			bool						gambleTriggerReady = false;
			
			
			// Create the Explosion Effect object
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.HugeWinExplosionEffectPathName, 
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						explosionEffectObject = returnValue;
						this.AddObjectToClearList(explosionEffectObject);
						explosionEffectObject.transform.localPosition = new Vector3(0.0f, 0.0f, this.ChipEffectZOffset);
					}
				}, NinePointAnchor.Location.MiddleCenter, Vector3.zero,
				GameObjectUtilities.LAYER.SORTED);
			
			// Create the Win Text Effect object
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.HugeWinTextEffectPathName, 
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						textEffectObject = returnValue;
						textEffectObject.SetActive(false);
						this.AddObjectToClearList(textEffectObject);
						tk2dTextMesh textMesh = GameObjectUtils.GetChildGameObjectByName(textEffectObject, "ChipWinAmount").GetComponent<tk2dTextMesh>();
						tk2dTextMeshUtils.SetText(textMesh, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT, 2));
						textEffectObject.transform.localPosition = new Vector3(0.0f, 0.0f, this.TextEffectZOffset);
					}
				}, NinePointAnchor.Location.MiddleCenter, new Vector3(0.0f, 0.0f, this.TextEffectZOffset),
				GameObjectUtilities.LAYER.SORTED);
			
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.START_WIN_CELEBRATION, "HUGE");
			
			if (textEffectObject != null)
			{
				this.PlaySoundEffect(this.ChipWinHugeSoundName);
				
				yield return StartCoroutine(this.coWinShowText(textEffectObject));
				
				gambleTriggerReady = CheckGambleTrigger(textEffectObject);
				
				// This hold happens only when the text was built. Without text, the flow moves
				// straight on to the waterfall.
				yield return new WaitForSeconds(this.HugeWinTextDuration);
			}
			
			// Create the Chip Waterfall object
			yield return GameObjectUtilities.BuildGameObject(this.BundleName, this.ChipWaterfallPathName,
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						// The waterfall is placed at the screen centre with z ChipWaterfallZ and
						// is not anchored. It joins the normal clear list.
						particlesEffectObject = returnValue;
						this.AddObjectToClearList(particlesEffectObject);
					}
				}, null, new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y, ChipWaterfallZ), GameObjectUtilities.LAYER.SORTED);
			
			// Create the Chip Collider object
			yield return GameObjectUtilities.BuildGameObject(this.BundleName, this.ChipColliderPathName,
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						// The collider's y is the centre minus WorldHeight times the multiplier
						// minus a fixed offset. For example, a height of 1000 with 0.5 and 80
						// gives 580 below centre.
						colliderViewer = returnValue;
						this.AddObjectToClearList(colliderViewer);
					}
				}, null, new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight *  ChipColliderYOffsetMultiplier - ChipColliderYOffset, ChipColliderZ), GameObjectUtilities.LAYER.SORTED);

			if (particlesEffectObject != null)
			{
				// A new emitter controller is attached at run time to set the emission rate, here
				// 75 by default.
				ParticleEmitControllerScript particlesScript = particlesEffectObject.AddComponent<ParticleEmitControllerScript>();
				
				if (particlesScript != null)
				{
					particlesScript.SetEmissionRate(HugeChipWaterfallEmissionRate);
				}
				
				// The waterfall runs for ChipWaterfallDuration before the end event. When the
				// waterfall was not built, there is no wait.
				yield return new WaitForSeconds(ChipWaterfallDuration);
			}
			
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.END_WIN_CELEBRATION, "HUGE");
			
			// Two doober points mirrored about the centre: x minus and x plus WorldWidth times the
			// x multiplier, at the same lowered y.
			Vector3[] positionList = {
				new Vector3(ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth *  this.ChipDoobersXOffsetMultiplier, ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight *  this.ChipDoobersYOffsetMultiplier, this.ChipDoobersZ),
				new Vector3(ScreenUtils.ScreenCenterPosition.x + ScreenUtils.WorldWidth *  this.ChipDoobersXOffsetMultiplier, ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight *  this.ChipDoobersYOffsetMultiplier, this.ChipDoobersZ)};
			
			
			if (this.ChipDoobersStrategy != null)
			{
				StartCoroutine(this.ChipDoobersStrategy.DooberChips(positionList, HugeChipsToDoober));
				
				yield return new WaitForSeconds(HideTextDelay);
			}
			
			if (textEffectObject != null)
			{
				if (!gambleTriggerReady)
				{
					yield return StartCoroutine(this.coWinHideText(textEffectObject));
				}
			}
			
			if (this.ChipDoobersStrategy != null)
			{
				yield return new WaitForSeconds(UpdateChipsDelay);
			}
			
			EventManager.OnUpdateChipDisplay(true, true);

			if (!gambleTriggerReady)
			{
				this.ClearEffects();
			}
			
			var leanPlumManager = Singleton<LeanplumManager>.Instance;
			Dictionary<string, object> parameters = new Dictionary<string, object>() { { "size", "huge" }, { "game", GE2GameManager.GetInstance().GameName }, { "chips", totalWin } };
			leanPlumManager.Track(LeanplumEventId.SLOT_WIN, parameters);
		}
		
		/// <summary>
		/// The largest tier. It plays two sounds, pulses the amount text, and builds a waterfall, a
		/// collider and bottom-anchored fireworks. It doobers from three points and reports "epic".
		/// The text and fireworks go to the epic clear list, so they outlive ClearEffects.
		/// </summary>
		protected IEnumerator			coShowEpicWin(long totalWin)
		{
			GameObject					explosionEffectObject = null;
			GameObject					textEffectObject = null;
			GameObject					particlesEffectObject = null;
			GameObject					colliderViewer = null;
			GameObject					fireworkEffect = null;
			bool						gambleTriggerReady = false;
			
			
			// Create the Explosion Effect object
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.EpicWinExplosionEffectPathName, 
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						explosionEffectObject = returnValue;
						this.AddObjectToClearList(explosionEffectObject);
						explosionEffectObject.transform.localPosition = new Vector3(0.0f, 0.0f, this.ChipEffectZOffset);
					}
				}, NinePointAnchor.Location.MiddleCenter, Vector3.zero,
				GameObjectUtilities.LAYER.SORTED);
			
			// Create the Win Text Effect object
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.EpicWinTextEffectPathName, 
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						textEffectObject = returnValue;
						textEffectObject.SetActive(false);
						// Unlike the other tiers, the text object goes to the epic list, and
						// coWinHideText is never run on it here.
						this.AddObjectToEpicWinClearList(textEffectObject);
						tk2dTextMesh textMesh = GameObjectUtils.GetChildGameObjectByName(textEffectObject, "ChipWinAmount").GetComponent<tk2dTextMesh>();
						tk2dTextMeshUtils.SetText(textMesh, NumberFormatter.FormatNumber(totalWin, NumberFormatter.FORMATTING.SHORT, 2));
						textEffectObject.transform.localPosition = new Vector3(0.0f, 0.0f, this.TextEffectZOffset);
					}
				}, NinePointAnchor.Location.MiddleCenter, new Vector3(0.0f, 0.0f, this.TextEffectZOffset),
				GameObjectUtilities.LAYER.SORTED);
			
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.START_WIN_CELEBRATION, "EPIC");
			
			if (textEffectObject != null)
			{
				this.PlaySoundEffect(this.ChipWinEpicSoundName);
				
				this.PlaySoundEffect(this.EpicWindowAppearSoundName);
				
				yield return StartCoroutine(this.coWinShowText(textEffectObject));
				
				gambleTriggerReady = CheckGambleTrigger(textEffectObject);
				
				// The "ChipWinAmount" child must also carry a PulseScale component; the pulse
				// starts after the scale-in completes.
				GameObjectUtils.GetChildGameObjectByName(textEffectObject, "ChipWinAmount").GetComponent<PulseScale>().Pulse();
				
				yield return new WaitForSeconds(EpicWinTextDuration);
			}
			
			// Create the Chip Waterfall object
			yield return GameObjectUtilities.BuildGameObject(this.BundleName, this.ChipWaterfallPathName,
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						particlesEffectObject = returnValue;
						this.AddObjectToClearList(particlesEffectObject);
					}
				}, null, new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y, ChipWaterfallZ), GameObjectUtilities.LAYER.SORTED);
			
			// Create the Chip Collider object
			yield return GameObjectUtilities.BuildGameObject(this.BundleName, this.ChipColliderPathName,
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						colliderViewer = returnValue;
						this.AddObjectToClearList(colliderViewer);
					}
				}, null, new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight *  ChipColliderYOffsetMultiplier - ChipColliderYOffset, ChipColliderZ), GameObjectUtilities.LAYER.SORTED);
				
			// Create the Firework Effect object
			yield return GameObjectUtilities.BuildAndAnchorGameObject(this.BundleName, this.FireworksEffectPathName, 
				(GameObject returnValue) => 
				{
					if (returnValue != null)
					{
						fireworkEffect = returnValue;
						// The fireworks are anchored at the lower centre of the screen and, like
						// the epic text, are destroyed only by ClearEpicWinEffects.
						this.AddObjectToEpicWinClearList(fireworkEffect);
					}
				}, NinePointAnchor.Location.LowerCenter, Vector3.zero,
				GameObjectUtilities.LAYER.SORTED);
			
			if (particlesEffectObject != null)
			{
				ParticleEmitControllerScript particlesScript = particlesEffectObject.AddComponent<ParticleEmitControllerScript>();
				
				if(particlesScript != null)
				{
					// The emission rate is 100 by default, higher than the huge tier's 75.
					particlesScript.SetEmissionRate(EpicChipWaterfallEmissionRate);
				}
				
				yield return new WaitForSeconds(ChipWaterfallDuration);
			}
			
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.END_WIN_CELEBRATION, "EPIC");
			
			// Three doober points: left, centre and right, all at the same lowered y.
			Vector3[] positionList = {
				new Vector3(ScreenUtils.ScreenCenterPosition.x - ScreenUtils.WorldWidth *  this.ChipDoobersXOffsetMultiplier, ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight *  this.ChipDoobersYOffsetMultiplier, this.ChipDoobersZ),
				new Vector3(ScreenUtils.ScreenCenterPosition.x, ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight *  this.ChipDoobersYOffsetMultiplier, this.ChipDoobersZ),
				new Vector3(ScreenUtils.ScreenCenterPosition.x + ScreenUtils.WorldWidth *  this.ChipDoobersXOffsetMultiplier, ScreenUtils.ScreenCenterPosition.y - ScreenUtils.WorldHeight *  this.ChipDoobersYOffsetMultiplier, this.ChipDoobersZ)};
			
			
			if (this.ChipDoobersStrategy != null)
			{
				StartCoroutine(this.ChipDoobersStrategy.DooberChips(positionList, EpicChipsToDoober));
				
				// The two delays run back to back because this tier has no text hide step between
				// them.
				yield return new WaitForSeconds(HideTextDelay);
				
				yield return new WaitForSeconds(UpdateChipsDelay);
			}	
			
			EventManager.OnUpdateChipDisplay(true, true);

			// This clears only the normal list. The epic text and fireworks stay until
			// ClearEpicWinEffects is called.
			if (!gambleTriggerReady)
			{
				this.ClearEffects();
			}
			
			var leanPlumManager = Singleton<LeanplumManager>.Instance;
			Dictionary<string, object> parameters = new Dictionary<string, object>() { { "size", "epic" }, { "game", GE2GameManager.GetInstance().GameName }, { "chips", totalWin } };
			leanPlumManager.Track(LeanplumEventId.SLOT_WIN, parameters);
		}
		
		/// <summary>
		/// Does not play audio itself. It dispatches a sound event with the play-effect handler and
		/// the given name for a sound listener to handle.
		/// </summary>
		protected void					PlaySoundEffect(string soundName)
		{
			SoundEventData soundEventData = new SoundEventData();
			
			soundEventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			soundEventData.SoundName = soundName;
			
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, soundEventData);
		}
		
		/// <summary>
		/// Sends a fade request only when fading is enabled. The same MusicFadeDuration is used for
		/// fading down and fading back up.
		/// </summary>
		protected void					FadeMusic(float volume)
		{
			if (this.EnableMusicFading)
			{
				SoundEventData soundEventData = new SoundEventData();
				soundEventData.Handler = SoundEventData.SoundEventHandler.FadeMusic;
				soundEventData.Volume = volume;
				soundEventData.FadeOutDuration = MusicFadeDuration;
				
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, soundEventData);
			}
		}

		/// <summary>
		/// The scale is set to zero before activation so the object grows from nothing. The
		/// coroutine finishes only when the scale-up tween to 1 has completed.
		/// </summary>
		protected IEnumerator			coWinShowText(GameObject textEffectObject)
		{
			if(textEffectObject != null)
			{
				textEffectObject.transform.localScale = Vector3.zero;
				textEffectObject.SetActive(true);
				
				// The trailing false appears to make the target scale absolute, so the object
				// always ends at scale 1 whatever its prefab scale was.
				AbstractGoTween tween = textEffectObject.transform.scaleTo(this.TextEffectScaleDuration, new Vector3(1.0f, 1.0f, 1.0f), false);
				yield return tween.waitForCompletion();
			}
		}

		protected IEnumerator			coWinHideText(GameObject textEffectObject)
		{
			if(textEffectObject != null)
			{
				// Shrinks the object to zero over the same duration as the scale-in. The object
				// stays active, and only the clear methods destroy it.
				AbstractGoTween tween = textEffectObject.transform.scaleTo(this.TextEffectScaleDuration, Vector3.zero, false);
				yield return tween.waitForCompletion();
			}
		}
		
		/// <summary>
		/// Null objects are skipped, so the clear list only ever holds objects that were actually
		/// built.
		/// </summary>
		protected void					AddObjectToClearList(GameObject objectToAdd)
		{
			if (objectToAdd != null)
			{
				this.objectClearList.Add(objectToAdd);
			}
		}

		protected void					AddObjectToEpicWinClearList(GameObject objectToAdd)
		{
			if (objectToAdd != null)
			{
				this.epicWinObjectClearList.Add(objectToAdd);
			}
		}

		/// <summary>
		/// Anchors the gamble button to the given object's transform using the offset constants and
		/// the value 16, then returns the gamble manager's decision for this game. Callers pass
		/// only a non-null text object.
		/// </summary>
		protected bool					CheckGambleTrigger(GameObject gambleButtonAnchor)
		{
			GambleManager.GetInstance().SetGambleButtonAnchor(gambleButtonAnchor.transform, new Vector3(GAMBLE_BUTTON_X_POS, GAMBLE_BUTTON_Y_POS, GAMBLE_BUTTON_Z_POS), 16);
			return GambleManager.GetInstance().CheckGambleTrigger(GE2GameManager.GetInstance().GameName);
		}
		
		public override void			ClearEffects()
		{
			// The gamble button is hidden on every call, even when the list is empty.
			GambleManager.GetInstance().HideGambleButton();

			if (this.objectClearList != null)
			{
			foreach (GameObject placedObject in this.objectClearList)
			{
				// In Unity, objects already destroyed elsewhere compare equal to null, so they are
				// skipped here.
				if (placedObject != null)
				{
					GameObject.Destroy(placedObject);
				}
			}
			
			// A fresh list is assigned after destruction, so objects added later start a new
			// batch.
			this.objectClearList = new List<GameObject>();
		}
		}

		public override void			ClearEpicWinEffects()
		{
			// Hides the gamble button too, since the epic text may be the object it was anchored
			// to.
			GambleManager.GetInstance().HideGambleButton();

			if (this.epicWinObjectClearList != null)
			{
				foreach (GameObject placedObject in this.epicWinObjectClearList)
				{
					if (placedObject != null)
					{
						GameObject.Destroy(placedObject);
					}
				}
				
				// Reset inside the null check, so the list is only replaced after it has been
				// walked.
				this.epicWinObjectClearList = new List<GameObject>();
			}
		}
	}
}
