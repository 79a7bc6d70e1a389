/*
 * Runs the Luxor pick bonus as a stack of tile layers, using the PickBonusState read from game
 * metadata in PrepareView. Each tile pick reveals either a chip amount, which spends a pick, or a
 * level-up, which advances LayerIndex to the next layer. Each live pick is reported to the server.
 * PickIndex, LayerIndex, numPicksLeft and totalVal are shared by every pick and reveal step. The
 * bonus ends when the scripted picks run out or the fourth level-up is reached. transitionOut then
 * plays the celebration, records state.MoneyLeft as the winnings, returns to the game and logs
 * analytics. PrepareView must run first, because every state read depends on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvvaRel.Framework;
using DorveRo.Analytics;
using DorveRo.Network.Models.Games.Luxor;
using DorveRo.Segmentation;
using EvvaRel.Games.Generic;
using EvvaRel.Audio;

namespace EvvaRel.Games.Luxor
{
	public class LuxorPickBonusSubView : SubViewController
	{
		private PickBonusState state;
		/// <summary>
		/// Starts at 4 and drops only on chip results; a level-up leaves it unchanged, so each
		/// level-up effectively grants an extra pick.
		/// </summary>
		private int numPicksLeft = 4;
		/// <summary>
		/// Index of the layer currently open for picks; reaching 4 means the top was reached.
		/// </summary>
		private int LayerIndex;
		/// <summary>
		/// Counts picks made so far and indexes the state arrays; it is read before Picked
		/// increments it.
		/// </summary>
		private int PickIndex;

		public GameObject[] Layers;
		public GameObject[] LayersGlow;
		public GameObject[] LayersButton;
		public GameObject[] Buttons;
		public GameObject loadedText;
		public GameObject loadedTextLV;
		public GameObject loadedTextUnpicked;
		public tk2dTextMesh topText;
		public tk2dTextMesh topTextPicked;
		public Transform PickedRoot;
		public RollUpTextField Total;
		public tk2dTextMesh PicksLeft;
		public GameObject HintRoot;
		public GameObject WinEffect;
		public GameObject LowerCenterAnchor;
		public GameObject Black;
		public GameObject PicksLeftContainer;
		public GameObject ScrimInstance;
		/// <summary>
		/// Selects the data source: when true, picks read ChipPicksFuture and send requests; when
		/// false, they read ChipPicksWinHistory and send nothing.
		/// </summary>
		private bool initialized = false;
		private int totalVal = 0;
		private float lastActionTime;
		private bool hasEnded;
		private float lastPickTime;
		private bool buttonDestroied = false;

		public override List<string> GetBundleDependencies()
		{
			List<string> bundles = base.GetBundleDependencies();
			bundles.AddRange(new List<string>()
			{
				"main",
				ConfigManager.Config.GetBundleForGame("Luxor")
			});
			return bundles;
		}

		/// <summary>
		/// The state must be set before any pick or text display, since displayTopText and every
		/// reveal index into it.
		/// </summary>
		public override IEnumerator PrepareView()
		{
			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			state = metaData.PickBonusState;
			Total.FormattingOptions = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS;
			InitializationHasCompleted();
			displayTopText();
			initialized = true;
			PickIndex = 0;
			yield return null;
		}

		public override void OnViewWillAppear()
		{
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
		}

		private void Start()
		{
			StartCoroutine(createAmbientEffect());
			refreshButtons();
		}

		/// <summary>
		/// The scrim fades out and then loses its collider, so it no longer sits in front of the
		/// tiles as a hit target.
		/// </summary>
		public override IEnumerator PlayOpeningAnimation()
		{
			yield return new WaitForSeconds(2.3f);
			PicksLeftContainer.transform.scaleTo(.4f, new Vector3(.8f, .8f, 1f));
			yield return StartCoroutine(BezierCurve.BezierAnimation(PicksLeftContainer, .4f, new Vector3(viewAnchors.middleCenter.transform.position.x - 974f, viewAnchors.lowerCenter.transform.position.y + 63f, PicksLeftContainer.transform.position.z), new Vector3(viewAnchors.middleCenter.transform.position.x - 130f, PicksLeftContainer.transform.position.y + 300f, PicksLeftContainer.transform.position.z), new Vector3(viewAnchors.middleCenter.transform.position.x - 1070f, PicksLeftContainer.transform.position.y + 300f, PicksLeftContainer.transform.position.z), GoEaseCubic.EaseIn));
			PicksLeftContainer.transform.positionTo(.15f, new Vector3(PicksLeftContainer.transform.position.x, PicksLeftContainer.transform.position.y + 100f, PicksLeftContainer.transform.position.z)).easeType = GoEaseType.CubicOut;
			yield return new WaitForSeconds(.15f);
			PicksLeftContainer.transform.positionTo(.15f, new Vector3(PicksLeftContainer.transform.position.x, PicksLeftContainer.transform.position.y - 100f, PicksLeftContainer.transform.position.z)).easeType = GoEaseType.CubicIn;
			yield return new WaitForSeconds(.15f);
			PicksLeftContainer.transform.positionTo(.09f, new Vector3(PicksLeftContainer.transform.position.x, PicksLeftContainer.transform.position.y + 40f, PicksLeftContainer.transform.position.z)).easeType = GoEaseType.CubicOut;
			yield return new WaitForSeconds(.09f);
			PicksLeftContainer.transform.positionTo(.09f, new Vector3(PicksLeftContainer.transform.position.x, PicksLeftContainer.transform.position.y - 40f, PicksLeftContainer.transform.position.z)).easeType = GoEaseType.CubicIn;
			yield return new WaitForSeconds(.09f);
			StartCoroutine(ScrimInstance.GetComponent<tk2dBaseSprite>().AlphaTweenTo(0f, .3f));
			yield return new WaitForSeconds(.3f);
			Destroy(ScrimInstance.GetComponent<Collider>());
			lastActionTime = Time.time;
			yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
			// GetComponentsInChildren includes the object itself, so a length of 1 means the top
			// layer has no tiles left. Either that or an empty ChipPicksFuture means nothing
			// remains to pick, and the view goes straight to the exit.
			if (!state.ChipPicksFuture.Any(x => true) || LayersButton[3].GetComponentsInChildren<Transform>().Length == 1)
			{
				hasEnded = true;
				StartCoroutine(transitionOut());
			}
		}

		public override void Update()
		{
			// The hint fires once when the player has been idle between 5 and 10 seconds. Pushing
			// lastActionTime back 20 seconds makes an idle time of 6 become 26, which is outside
			// the window until the next pick resets the timer. It stops after destroyAllButtons.
			if (Time.time - lastActionTime > 5f && Time.time - lastActionTime < 10f && !buttonDestroied)
			{
				SlotsEffectsManager.GetInstance().DisplayHintText("PICK A TILE! ", false, 1500, 0);
				lastActionTime -= 20f;
			}
		}

		public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
		{
			var isVisible = false;
			switch(type)
			{
				case MainViewHUDItem.Type.HEADERBAR:
				case MainViewHUDItem.Type.CHIPS:
				case MainViewHUDItem.Type.LOYALTY:
				case MainViewHUDItem.Type.LEVEL:
					isVisible = true;
					break;
				default:
					break;
			}
			return isVisible;
		}

		public string GameName()
		{
			return "Luxor";
		}

		private IEnumerator createAmbientEffect()
		{
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Luxor"), "prefabs/SubViews/LuxBonusAmbient", delegate (GameObject prefab)
			{
				GameObject ambientEffect = Instantiate(prefab);
				ambientEffect.transform.parent = LowerCenterAnchor.transform;
				ambientEffect.transform.localPosition = new Vector3(0f, 1100f, 70f);
			});
		 	GameObject particleObj = null;
			yield return AssetBundleManager.GetAssetFromBundle(ConfigManager.Config.GetBundleForGame("Luxor"), "prefabs/SubViews/LuxorUFO", delegate (GameObject prefab)
			{
				particleObj = Instantiate(prefab);
				particleObj.transform.parent = LowerCenterAnchor.transform;
				particleObj.transform.localPosition = new Vector3(0f, 1100f, 70f);
			});
			yield return new WaitForSeconds(15f);
			// After 15 seconds the UFO object is moved to layer 0 recursively. It may still be
			// null if its load callback never ran.
			CameraUtils.SetLayerRecursively(particleObj, 0);
		}

		/// <summary>
		/// Only the current layer's tiles and buttons are active, while glows stay on for every
		/// layer up to and including it. For example, LayerIndex 2 lights glows 0, 1 and 2.
		/// LayersButton must be at least as long as Layers.
		/// </summary>
		protected void refreshButtons()
		{
			for(var i = 0; i < Layers.Length; i++)
			{
				if(i == LayerIndex)
				{
					Layers[i].SetActive(true);
					LayersButton[i].SetActive(true);
				}
				else
				{
					Layers[i].SetActive(false);
					LayersButton[i].SetActive(false);
				}
			}
			for(var j = 0; j < LayersGlow.Length; j++)
			{
				if(j <= LayerIndex)
					LayersGlow[j].SetActive(true);
				else
					LayersGlow[j].SetActive(false);
			}
		}

		/// <summary>
		/// Maps a tile to the flat pick id the server expects: tile name a to e gives 0 to 4, and
		/// parent row 1 to 4 adds 0, 5, 9 or 12. For example, tile "c" under "3" gives 2 + 9 = 11.
		/// Names that do not match add nothing.
		/// </summary>
		private int getIndex(GameObject sourceObj)
		{
			var position = 0;
			if(sourceObj.name == "a")
				position = position;
			else if(sourceObj.name == "b")
				position++;
			else if(sourceObj.name == "c")
				position += 2;
			else if(sourceObj.name == "d")
				position += 3;
			else if(sourceObj.name == "e")
				position += 4;
			if(sourceObj.transform.parent.gameObject.name == "1")
				position = position;
			else if(sourceObj.transform.parent.gameObject.name == "2")
				position += 5;
			else if(sourceObj.transform.parent.gameObject.name == "3")
				position += 9;
			else if(sourceObj.transform.parent.gameObject.name == "4")
				position += 12;
			return position;
		}

		private void displayChipsText(GameObject sourceObj)
		{
			// Column layouts differ: ChipPicksFuture entries hold the amount at [0] and the
			// level-up flag at [1], while ChipPicksWinHistory entries hold the amount at [1] and
			// the flag at [2].
			GameObject chipText;
			if(initialized == true)
			{
				if(state.ChipPicksFuture[PickIndex][1] == 0)
					chipText = Instantiate(loadedText);
				else
					chipText = Instantiate(loadedTextLV);
			}
			else
			{
				if(state.ChipPicksWinHistory[PickIndex][2] == 0)
					chipText = Instantiate(loadedText);
				else
					chipText = Instantiate(loadedTextLV);
			}
			chipText.transform.position = sourceObj.transform.position;
			chipText.transform.parent = transform;
			// Shifts the label 5% of the way along x toward PickedRoot, then 5 units along -z.
			chipText.transform.Translate(Vector3.right * (PickedRoot.position - chipText.transform.position).x * 0.05f);
			chipText.transform.Translate(Vector3.back * 5f);
			var chipTextMesh = chipText.GetComponent<tk2dTextMesh>();
			if(initialized == true)
			{
				if(state.ChipPicksFuture[PickIndex][1] == 0)
				{
					tk2dTextMeshUtils.SetText(chipTextMesh, NumberFormatter.FormatNumber((long)state.ChipPicksFuture[PickIndex][0], NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2) + string.Empty);
					numPicksLeft--;
				}
				else
				{
					StartCoroutine(showLevelUpEffect(sourceObj, chipText));
					LayerIndex++;
					refreshButtons();
				}
				// The amount is added whether the entry is a chip or a level-up, truncated to int.
				totalVal += (int)state.ChipPicksFuture[PickIndex][0];
			}
			else
			{
				if(state.ChipPicksWinHistory[PickIndex][2] == 0)
				{
					tk2dTextMeshUtils.SetText(chipTextMesh, NumberFormatter.FormatNumber((long)state.ChipPicksWinHistory[PickIndex][1], NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2) + string.Empty);
					numPicksLeft--;
				}
				else
				{
					StartCoroutine(showLevelUpEffect(sourceObj, chipText));
					LayerIndex++;
					refreshButtons();
				}
				totalVal += (int)state.ChipPicksWinHistory[PickIndex][1];
			}
		}

		public void Picked(object source)
		{
			if(hasEnded)
				return;
			if(initialized == true)
			{
				// Live picks closer than 0.2 seconds apart are ignored, so a double tap cannot
				// consume two picks.
				if (Time.time - lastPickTime < .2f) {
					return;
				}
				lastPickTime = Time.time;
			}
			var tile = source as GameObject;
			tile.GetComponent<tk2dSprite>().color = Color.white;
			// displayChipsText must run before the increment, so it reads the entry for this pick.
			displayChipsText(tile);
			PickIndex++;
			tile.transform.localScale = Vector3.one;
			// Removing ScalingButton makes the tile no longer pickable, and showUnpicked will not
			// find it later.
			Destroy(tile.GetComponent<ScalingButton>());
			if(initialized == true)
			{
				// The final pick sends id 14 with clear set and MoneyLeft as the claim, instead of
				// the tile's own index.
				if(PickIndex == state.ChipPicksFuture.Length || LayerIndex == 4)
				{
					hasEnded = true;
					destroyAllButtons();
					DotNetMobileServer.GetInstance().Generic_PickBonus_Pick("Luxor", new int[] { 14 }, true, state.MoneyLeft, delegate (IPickResult pickResult)
					{
						TriggerCommonDtoEvents.TriggerAllEvents(pickResult.CommonValue);
					}, delegate
					{
					});
					StartCoroutine(transitionOut());
				}
				else
					DotNetMobileServer.GetInstance().Generic_PickBonus_Pick("Luxor", new int[] { getIndex(tile) }, false, 0, delegate (IPickResult pickResult)
					{
						TriggerCommonDtoEvents.TriggerAllEvents(pickResult.CommonValue);
					}, delegate
					{
					});
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Luxor"), SoundList.luxor_pyramid_button, 0.5f, 0f);
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_generic_chip_count_loop);
				// Stopping and then replaying restarts the chip count loop for each pick.
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop , 0.5f, .1f, true);
			}
			tile.transform.localScale = Vector3.one;
			tile.transform.parent = PickedRoot;
			// Counts of 1 or less use the singular, so 1 shows "1 PICK!" and 0 shows "0 PICK!".
			if(numPicksLeft > 1)
				tk2dTextMeshUtils.SetText(PicksLeft, numPicksLeft.ToString() + " PICKS!");
			else
				tk2dTextMeshUtils.SetText(PicksLeft, numPicksLeft.ToString() + " PICK!");
			Total.gameObject.SetActive(true);
			Total.SetRollUpTarget(totalVal, false);
			StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			lastActionTime = Time.time;
		}

		private IEnumerator showLevelUpEffect(GameObject button, GameObject text)
		{
			// The argument is evaluated before displayChipsText runs LayerIndex++, so this reveals
			// the layer just finished. refreshButtons then hides that layer's buttons, and
			// showUnpicked shows them again after 0.5 seconds.
			StartCoroutine(showUnpicked(LayerIndex));
			var buttonSprite = button.transform.GetChild(0).GetComponent<tk2dSprite>();
			buttonSprite.color = Color.white;
			text.transform.position = buttonSprite.transform.position + Vector3.back * 3f;
			text.transform.parent = transform;
			var textMesh = text.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(textMesh, "+1\nPICK");
			textMesh.transform.Translate(Vector3.back * 5f);
			// Before initialization the "+1 PICK" label stays hidden at zero scale instead of
			// popping in and out.
			if(initialized == true)
			{
				text.transform.localScale = Vector3.zero;
				var scaleInTween = text.transform.scaleTo(.5f, Vector3.one);
				scaleInTween.easeType = GoEaseType.BackInOut;
				yield return new WaitForSeconds(1.5f);
				var scaleOutTween = text.transform.scaleTo(.5f, Vector3.zero);
				scaleOutTween.easeType = GoEaseType.BackOut;
			}
			else
				text.transform.localScale = Vector3.zero;
		}

		private IEnumerator showUnpicked(int layer)
		{
			yield return new WaitForSeconds(.5f);
			LayersButton[layer].SetActive(true);
			// Only tiles still holding ScalingButton are found, and their order is matched to
			// BottomUpUnpicked[layer] by position. Entries at [0] hold the amount and [1] the
			// level-up flag, checked against the array bounds first.
			var buttons = LayersButton[layer].GetComponentsInChildren<ScalingButton>();
			for(var i = 0; i < buttons.Length; i++)
			{
				var sourceObj = buttons[i].gameObject;
				var text = Instantiate(loadedTextUnpicked);
				text.transform.position = sourceObj.transform.position;
				text.transform.parent = transform;
				text.transform.Translate(Vector3.right * (PickedRoot.position - text.transform.position).x * 0.05f);
				var textMesh = text.GetComponent<tk2dTextMesh>();
				if(state.BottomUpUnpicked.Count() > layer && state.BottomUpUnpicked[layer].Count() > i)
				{
					if(state.BottomUpUnpicked[layer][i][1] == 0)
					{
						tk2dTextMeshUtils.SetText(textMesh, NumberFormatter.FormatNumber((long)state.BottomUpUnpicked[layer][i][0], NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
					}
					else
					{
						var buttonSprite = sourceObj.transform.GetChild(0).GetComponent<tk2dSprite>();
						buttonSprite.color = Color.white;
					}
				}
				// Stripping the button leaves each revealed tile inert.
				Destroy(buttons[i]);
			}
		}

		private void destroyAllButtons()
		{
			buttonDestroied = true;
			// Reveals the current layer and every layer above it, up to layer 3.
			for(var i = LayerIndex; i < 4; i++)
			{
				StartCoroutine(showUnpicked(i));
			}
		}

		private void displayTopText()
		{
			// Counts level-up entries in both the pending and the history picks to tell whether
			// the top will be reached.
			var CLevel = 0;
			for (var j = 0; j < state.ChipPicksFuture.Length; j++)
			{
				if(state.ChipPicksFuture[j][1] == 1)
					CLevel++;
			}
			for (var k = 0; k < state.ChipPicksWinHistory.Length; k++)
			{
				if(state.ChipPicksWinHistory[k][2] == 1)
					CLevel++;
			}
			// Below 4 level-ups, the top shows BottomUpUnpicked[4][0][0]. With 4 or more, it shows
			// the amount of the last pending pick.
			if(CLevel < 4)
			{				
				tk2dTextMeshUtils.SetText(topText, NumberFormatter.FormatNumber((long)state.BottomUpUnpicked[4][0][0], NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2) + string.Empty);
				tk2dTextMeshUtils.SetText(topTextPicked, NumberFormatter.FormatNumber((long)state.BottomUpUnpicked[4][0][0], NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2) + string.Empty);
			}
			else
			{
				if(state.ChipPicksFuture.Length > 0 && state.ChipPicksFuture[state.ChipPicksFuture.Length-1].Length > 0)
				{
					tk2dTextMeshUtils.SetText(topText, NumberFormatter.FormatNumber((long)state.ChipPicksFuture[state.ChipPicksFuture.Length-1][0], NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2) + string.Empty);
					tk2dTextMeshUtils.SetText(topTextPicked, NumberFormatter.FormatNumber((long)state.ChipPicksFuture[state.ChipPicksFuture.Length-1][0], NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2) + string.Empty);
				}
			}
			// topTextPicked stays hidden until transitionOut swaps it in when the top is reached.
			topTextPicked.gameObject.SetActive(false);
		}

		protected IEnumerator transitionOut()
		{
			yield return new WaitForSeconds(2.3f);

			if(LayerIndex >= 4)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Luxor"), SoundList.luxor_pyramid_top_button, 0.5f, 0f);
				WinEffect.SetActive(true);
				topText.gameObject.SetActive(false);
				topTextPicked.gameObject.SetActive(true);
				yield return new WaitForSeconds(.5f);
				// Adds the entry after the final pick if one exists with more than one column.
				if(state.ChipPicksFuture.Length > PickIndex)
				{
					if(state.ChipPicksFuture[PickIndex].Length > 1)
					{
						totalVal += (int)state.ChipPicksFuture[PickIndex][0];
						Total.SetRollUpTarget(totalVal, false);
					}
				}
				SoundManager.GetInstance().StopLoopingSoundEffect(SoundList.SFX_generic_chip_count_loop);
				SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_generic_chip_count_loop , 0.5f, .1f, true);
				yield return new WaitForSeconds(3.5f);
			}
			HintRoot.transform.positionTo(1f, Vector3.down * 500f, true);
			yield return new WaitForSeconds(.5f);
			// The celebration, the recorded winnings and the analytics all use state.MoneyLeft,
			// cast to int where needed, not the rolled-up totalVal.
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp((int)state.MoneyLeft, 0f, "BONUS WIN"));
			yield return new WaitForSeconds(8f);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			GameManager.GetInstance().SetLastBonusGameWinnings((int)state.MoneyLeft);
			EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT, true);
			UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.CompletedBonusGame), (new Dictionary<string, string>{
				{
					"st2",
					GameName()
				},
				{
					"st3",
					ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.PickBonus)
				},
				{
					"v",
					state.MoneyLeft.ToString()
				}
				}), null);
			LeanplumManager.Instance.Track(LeanplumEventId.CompletedBonusGame, (new Dictionary<string, object>{
				{
					"game",
					GameName()
				},
				{
					"bonusGame",
					ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.PickBonus)
				},
				{
					"chips",
					state.MoneyLeft
				}
			}));
			yield break;
		}
	}
}
