/*
 * Runs a fifteen-coffin pick bonus. It reads the pick bonus state from the game metadata and
 * rebuilds the running total from earlier picks. On each tap it opens a coffin, shows the chip
 * value multiplied by the pick's overall number, reports the pick to the server, and then either
 * shuffles the coffins for the next pick or ends the bonus. Past picks come from
 * ChipPicksWinHistory and picks still to come from ChipPicksFuture; PickIndex walks
 * ChipPicksFuture, and the history length is added to every multiplier. Buttons stay disabled from
 * a tap until FXShuffle turns them back on, and PickIndex only advances there, so each new pick
 * waits for the shuffle.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using EvvaRel.Framework;
using EvvaRel.Games.Generic;

using DorveRo.Analytics;
using DorveRo.Segmentation;
using EvvaRel.Audio;

namespace EvvaRel.Games.MonsterManiacs
{
	public class MonsterManiacsPickBonusSubView : SubViewController
	{


		/// <summary>
		/// Pick bonus data from the game metadata; it is read once in PrepareView and used by every
		/// later step.
		/// </summary>
		PickBonusState state;
		/// <summary>
		/// Index into ChipPicksFuture for the current pick. PrepareView uses it for a moment to
		/// count history rows and then resets it to zero; after that, only FXShuffle advances it.
		/// </summary>
		private int PickIndex;
		public GameObject loadedText;
		public GameObject loadedTextUnpicked;
		public RollUpTextField Total;
		public tk2dTextMesh PicksLeft;
		public GameObject HintRoot;
		/// <summary>
		/// Running chip total shown by Total; each pick adds its chip value times its overall pick
		/// number.
		/// </summary>
		int totalVal;
		public GameObject BoxRoot;
		public GameObject[] Vampires;
		/// <summary>
		/// Set when the fifteenth overall pick holds a non-zero chip value. Once true, it keeps
		/// lids open and vampires on screen in OpenTheBox, ShowVampireAdd and RevealEffect.
		/// </summary>
		private bool forceCollect = false;
		/// <summary>
		/// Shuffled vampire indices built by getRandomVampire. Element 0 is shown on the picked
		/// coffin, and the rest are revealed on the other coffins when the bonus ends on a vampire.
		/// </summary>
		private List<int> RandVampireValues = null;

		public tk2dTextMesh Equation;
		public tk2dTextMesh NextHint;
		public tk2dTextMesh HintNum;
		public tk2dTextMesh Result;
		public tk2dTextMesh Collect;




		/// <summary>
		/// Adds the shared main bundle and this game's bundle to the bundles the base view needs.
		/// </summary>
		public override System.Collections.Generic.List<string> GetBundleDependencies()
		{
			List<string> bundles = base.GetBundleDependencies();
			bundles.AddRange(new List<string>{"main", ConfigManager.Config.GetBundleForGame("MonsterManiacs")});
			return bundles;
		}



		static void GetRidOfWarningByTaking(int value) {}



		public override IEnumerator PrepareView()
		{
			Total.FormattingOptions = NumberFormatter.FORMATTING.SHORT_TWO_ZEROS;

			MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			state = metaData.PickBonusState;
			// Run your base class initializer
			InitializationHasCompleted();

			// Set you sub object's states here, you should not animate here, but you can do fancy loading stuff
			PickIndex = 0;
			// Rebuilds the total from earlier sessions, where history row i counts with multiplier
			// i+1. For example, rows whose second entry is 100 and 200 give 100*1 + 200*2 = 500,
			// and HintNum ends on 3X, the next multiplier.
			if(state.ChipPicksWinHistory!=null)
			{
				for(int i = 0; i<state.ChipPicksWinHistory.Length; i++)
				{
					PickIndex++;
					totalVal += ((int)state.ChipPicksWinHistory[i][1])*PickIndex;
					tk2dTextMeshUtils.SetText(HintNum, PickIndex+1+"X");
				}
			}

			// A zero total means no chips have been won so far, so the total stays hidden and the
			// player is prompted instead.
			if(totalVal!=0)
			{
				Total.SetRollUpTarget(totalVal);
				Total.gameObject.SetActive(true);
			}
			else
			{
				SlotsEffectsManager.GetInstance().DisplayHintText("PICK ONE COFFIN!", false, 1500, 0);
			}
			if(PickIndex!=0)
			{
				NextHint.gameObject.SetActive(true);
			}

			// Reset because during play PickIndex indexes ChipPicksFuture, and the history length
			// is added separately wherever a multiplier is computed.
			PickIndex = 0;

			yield return null;

		}
			

		// Your play opening animation function
		public override IEnumerator PlayOpeningAnimation()
		{
			enableAllButtons(false);

			yield return this.StartCoroutine(Base_SubViewController_PlayOpeningAnimation());

			// With no future picks there is nothing to pick, so the bonus reports a collect with
			// an empty pick list and goes straight to the ending.
			if(state.ChipPicksFuture.Any())
			{
				enableAllButtons(true);
			}
			else
			{
				StartCoroutine(transitionOut());
				DotNetMobileServer.GetInstance().Generic_PickBonus_Pick("MonsterManiacs", new int[] {}, true, state.MoneyLeft,
					pickResult => TriggerCommonDtoEvents.TriggerAllEvents(pickResult.CommonValue),
					() => { } );
			}
		}

		public override void OnViewWillAppear()
		{
			// Could actually be named 'RemoveViewContextForPickBonus', it basically suppresses context that is not necessary for the pickbonus
			EventManager.OnLockView(true);
			EventManager.OnSuppressPopup(true);
		}
		private void Start()
		{

		}

		/// <summary>
		/// Only the header bar, chips, loyalty and level items stay visible; every other HUD item
		/// is hidden during the bonus.
		/// </summary>
		public override bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type)
		{
			bool result = false;
			switch (type)
			{
			case MainViewHUDItem.Type.HEADERBAR:
			case MainViewHUDItem.Type.CHIPS:
			case MainViewHUDItem.Type.LOYALTY:
			case MainViewHUDItem.Type.LEVEL:
				result = true;
				break;
			}
			return result;
		}
		public string GameName()
		{
			return "MonsterManiacs";
		}

		/// <summary>
		/// Attaches a CoffinGlow effect to each of the 15 boxes, one asset load at a time.
		/// FXShuffle later finds these effects by the "(Clone)" name Unity gives to instantiated
		/// copies.
		/// </summary>
		IEnumerator createAmbientEffect()
		{
			for(int i = 0; i<15; i++)
			{
				Transform box = BoxRoot.transform.FindChild("boxRoot"+i).FindChild("box");
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()), "FX/CoffinGlow", delegate(UnityEngine.GameObject intputPrefab) {
					GameObject instalitedPrefab = Instantiate(intputPrefab);
					instalitedPrefab.transform.parent = box;
					instalitedPrefab.transform.localPosition = new Vector3(0f, 0f, 5f);
				});
			}
		}

		/// <summary>
		/// Tap handler for a coffin. The source is used as the box GameObject, which later steps
		/// take positions from and compare against each box.
		/// </summary>
		public void Picked( object source )
		{
			StartCoroutine( CoPicked( source ) );
		}

		public IEnumerator CoPicked( object source )
		{
			// Buttons are disabled at once, so no second tap can run while PickIndex still points
			// at this pick.
			enableAllButtons(false);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
			GameObject sourceObj = source as GameObject;

			int historyCount = 0;
			if(state.ChipPicksWinHistory!=null)
			{
				historyCount = state.ChipPicksWinHistory.Length;
			}

			bool isEnd = false;
			// isEnd holds when this is the last entry of ChipPicksFuture; with 4 future picks, for
			// example, it is true at PickIndex 3.
			if(PickIndex>=(state.ChipPicksFuture.Length)-1)
			{
				isEnd = true;
			}

			// This is the fifteenth overall pick (for example, 10 history rows plus PickIndex 4);
			// a non-zero chip value here ends the bonus as a collect rather than with a vampire.
			if(PickIndex+historyCount==14)
			{
				if(state.ChipPicksFuture[PickIndex][0]!=new decimal(0)){
				forceCollect = true;
				}
			}

			// Collect ending: the chip is revealed as on a normal pick, then the pick is reported
			// with the fixed index 14 and MoneyLeft, and the ending starts.
			if(forceCollect)
			{
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), SoundList.monster_bonuspick_last_vampire_seq);
				StartCoroutine(OpenTheBox(sourceObj, true));
				StartCoroutine(ShowChipEffect(sourceObj, (int)state.ChipPicksFuture[PickIndex][0], (int)state.ChipPicksFuture[PickIndex][2]));
				yield return new WaitForSeconds(1.5f);
				// The multiplier is the overall pick number. For example, PickIndex 0 after 2
				// history rows gives 3, so a 500 chip adds 1500.
				totalVal+=((int)state.ChipPicksFuture[PickIndex][0])*(PickIndex+1+historyCount);
				Total.SetRollUpTarget(totalVal);
				Total.gameObject.SetActive(true);

				DotNetMobileServer.GetInstance().Generic_PickBonus_Pick("MonsterManiacs", new int[] {14}, true, state.MoneyLeft,
					pickResult => TriggerCommonDtoEvents.TriggerAllEvents(pickResult.CommonValue),
					() => { } );
				StartCoroutine(transitionOut());

				yield return new WaitForSeconds(3.5f);
			}
			// not collect and fx shuffle
			else if(!isEnd)
			{
				// Normal pick: the chip is revealed and added, the coffins are shuffled, and the
				// pick's vampire index is reported with no collect and zero money.
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), SoundList.monster_bonuspick_seq);
				StartCoroutine(OpenTheBox(sourceObj, true));
				StartCoroutine(ShowChipEffect(sourceObj, (int)state.ChipPicksFuture[PickIndex][0], (int) state.ChipPicksFuture[PickIndex][2]));
				yield return new WaitForSeconds(1.5f);
				totalVal+=((int)state.ChipPicksFuture[PickIndex][0])*(PickIndex+1+historyCount);
				Total.SetRollUpTarget(totalVal);
				Total.gameObject.SetActive(true);

				yield return new WaitForSeconds(1.2f);
				// FXShuffle advances PickIndex only when it finishes, so the server call below
				// still reads this pick's entry.
				StartCoroutine(FXShuffle());

				DotNetMobileServer.GetInstance().Generic_PickBonus_Pick("MonsterManiacs", new int[] {(int)state.ChipPicksFuture[PickIndex][2]}, false, new decimal(0),
					pickResult => TriggerCommonDtoEvents.TriggerAllEvents(pickResult.CommonValue),
					() => { } );
			}
			// finish and fx
			else
			{
				// Vampire ending: the coffin stays open, a random vampire from earlier picks
				// attacks, and the bonus reports a collect.
				SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), SoundList.monster_bonuspick_vampire_seq);
				StartCoroutine(OpenTheBox(sourceObj, false));
				StartCoroutine(ShowVampireAttackEffect(sourceObj));

				DotNetMobileServer.GetInstance().Generic_PickBonus_Pick("MonsterManiacs", new int[] {14}, true, state.MoneyLeft,
					pickResult => TriggerCommonDtoEvents.TriggerAllEvents(pickResult.CommonValue),
					() => { } );
				StartCoroutine(transitionOut());
				yield return new WaitForSeconds(3.5f);
				// Runs after the 3.5 s wait, by which time ShowVampireAttackEffect has filled
				// RandVampireValues, which RevealUnpicked reads for this reveal.
				StartCoroutine(RevealUnpicked(sourceObj, false));
			}
		}

		/// <summary>
		/// Relies on the hierarchy boxRoot0 to boxRoot14 under BoxRoot, each with a child named box
		/// that carries a ScalingButton.
		/// </summary>
		private void enableAllButtons(bool shouldEnable)
		{
			for(int i = 0; i<15; i++)
			{
				BoxRoot.transform.FindChild("boxRoot"+i).FindChild("box").GetComponent<ScalingButton>().SetButtonEnabled(shouldEnable);
			}
		}

		/// <summary>
		/// Slides the lid up 25 and then 150 to the left, relative to where it is. On a normal pick
		/// the lid slides back 3.6 s later; otherwise it stays open and Collect swaps heights with
		/// NextHint.
		/// </summary>
		IEnumerator OpenTheBox(GameObject box, bool shouldClose)
		{
			Transform top = box.transform.FindChild("top");
			top.localPositionTo(0.2f, Vector3.up * 25f, true);
			yield return new WaitForSeconds(0.2f);
			top.localPositionTo(0.2f, Vector3.left * 150f, true);
			if(shouldClose && !forceCollect)
			{
				yield return new WaitForSeconds(3.6f);
				top.localPositionTo(0.2f, Vector3.right * 150f, true);
				yield return new WaitForSeconds(0.2f);
				top.localPositionTo(0.2f, Vector3.down * 25f, true);
			}
			else
			{
				yield return new WaitForSeconds(1.2f);
				// Both targets are built from positions read before either tween moves, so the two
				// labels trade y positions.
				Collect.transform.positionTo(0.4f,new Vector3(Collect.transform.position.x, NextHint.transform.position.y, Collect.transform.position.z));
				NextHint.transform.positionTo(0.4f,new Vector3(NextHint.transform.position.x, Collect.transform.position.y, NextHint.transform.position.z));
			}
		}
		/// <summary>
		/// Chip reveal sequence: chip FX and a value label pop up, the label flies toward the
		/// total, and the equation shows the multiplier and product. Then the unpicked coffins are
		/// revealed, the pick's vampire appears, and the created objects are destroyed last.
		/// </summary>
		IEnumerator ShowChipEffect(GameObject sourceObj, int chipNumber, int vampireIndex)
		{
			yield return new WaitForSeconds(0.3f);
			GameObject particle = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()), "FX/ChipsToVampireTransition", delegate(UnityEngine.GameObject intputPrefab) {
				particle = Instantiate(intputPrefab);
				particle.transform.parent = this.transform;
				particle.transform.position = sourceObj.transform.position + Vector3.back*20f;
			});
			GameObject text = Instantiate(loadedText);
			text.transform.position = sourceObj.transform.position;
			text.transform.parent = this.transform;
			text.transform.Translate(Vector3.back*50+ Vector3.left*50);
			tk2dTextMesh textScript = text.GetComponent<tk2dTextMesh> ();
			tk2dTextMeshUtils.SetText (textScript, NumberFormatter.FormatNumber (chipNumber, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2)+string.Empty);
			text.transform.localScale = Vector3.zero;
			text.transform.scaleTo(0.5f,Vector3.one).easeType = GoEaseType.BackOut;
			yield return new WaitForSeconds(0.6f);
			text.layer = 15;
			text.transform.positionTo(0.5f,Total.gameObject.transform.position+Vector3.right*(-325f)+Vector3.up*(150f));
			text.transform.scaleTo(0.5f,Vector3.one*1.5f);

			int historyCount = 0;
			if(state.ChipPicksWinHistory!=null)
			{
				historyCount = state.ChipPicksWinHistory.Length;
			}

			// Uses the same multiplier as CoPicked. For example, PickIndex 1 with 2 history rows
			// and 250 chips shows "4 X ", then "= " followed by 1000 formatted.
			tk2dTextMeshUtils.SetText(Equation, (PickIndex+1+historyCount)+" X ");
			tk2dTextMeshUtils.SetText(Result, "= "+NumberFormatter.FormatNumber((PickIndex+1+historyCount)*chipNumber, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
			Result.transform.localScale = Vector3.zero;
			Equation.transform.positionTo(0.4f,new Vector3(Equation.transform.position.x, NextHint.transform.position.y, Equation.transform.position.z));
			NextHint.transform.positionTo(0.4f,new Vector3(NextHint.transform.position.x, Equation.transform.position.y, NextHint.transform.position.z));
			yield return new WaitForSeconds(0.5f);
			Result.transform.scaleTo(0.2f, Vector3.one).easeType = GoEaseType.BackOut;
			GameObject particle1 = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()), "FX/MMTotalNumberEffect", delegate(UnityEngine.GameObject intputPrefab) {
				particle1 = Instantiate(intputPrefab);
				particle1.transform.parent = this.Result.transform;
				particle1.transform.localPosition = Vector3.right*260f;
			});

			// Parenting the label to Equation makes it travel with the equation in the later
			// position swap.
			text.transform.parent = Equation.transform;
			yield return new WaitForSeconds(0.3f);


			// Started while PickIndex still refers to this pick, so RevealUnpicked leaves out this
			// pick's entry.
			StartCoroutine(RevealUnpicked(sourceObj, true));
			yield return new WaitForSeconds(1.6f);

			StartCoroutine(ShowVampireAdd(sourceObj, vampireIndex));
			yield return new WaitForSeconds(1.2f);

			//Destroy
			yield return new WaitForSeconds(3f);
			Destroy(text);
			Destroy(particle);
			Destroy(particle1);
		}

		/// <summary>
		/// Shows the vampire for vampireIndex in the picked coffin for one second; it is left in
		/// place when forceCollect is set.
		/// </summary>
		IEnumerator ShowVampireAdd(GameObject sourceObj, int vampireIndex)
		{
			int index = vampireIndex;

			GameObject vampire = Instantiate(Vampires[index]);
			vampire.transform.position = sourceObj.transform.position + Vector3.left*57+Vector3.down*16+ Vector3.back*6;
			vampire.transform.parent = this.transform;

			yield return new WaitForSeconds(1f);

			if(!forceCollect)
			{
				Destroy(vampire);
			}
		}

		/// <summary>
		/// Picks a random vampire from earlier picks and plays the attack FX. After 1.5 s it fades
		/// the vampire sprite out and the sprite of its first child in.
		/// </summary>
		IEnumerator ShowVampireAttackEffect(GameObject sourceObj)
		{
			int index = getRandomVampire();

			GameObject vampire = Instantiate(Vampires[index]);
			vampire.transform.position = sourceObj.transform.position + Vector3.left*57+Vector3.down*16+ Vector3.back*6;
			vampire.transform.parent = this.transform;

			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()), "FX/VampireAttack", delegate(UnityEngine.GameObject intputPrefab) {
				GameObject particle = Instantiate(intputPrefab);
				particle.transform.parent = this.transform;
				particle.transform.position = sourceObj.transform.position + Vector3.back*20f;
			});

			yield return new WaitForSeconds(1.5f);

			GameObject vampireAttack = vampire.transform.GetChild(0).gameObject;
			StartCoroutine(vampire.GetComponent<tk2dBaseSprite>().AlphaTweenTo(0, 0.3f));
			StartCoroutine(vampireAttack.GetComponent<tk2dBaseSprite>().AlphaTweenTo(1, 0.3f));
		}

		/// <summary>
		/// Builds one value for each of the other 14 coffins, shuffles the values and reveals them.
		/// Values of zero or below stand for negated vampire indices; positive values are chip
		/// amounts.
		/// </summary>
		IEnumerator RevealUnpicked(GameObject sourceObj, bool shouldClose)
		{
			List<int> AllValues = new List<int>();
			if(shouldClose)
			{
				// Earlier future picks show their vampires, later future picks with non-zero chips
				// show their chips, and history rows show their vampires.
				for(int i = 0; i<PickIndex; i++)
				{
					AllValues.Add((int)(-state.ChipPicksFuture[i][2]));
				}
					for(int i = PickIndex+1; i<state.ChipPicksFuture.Length; i++)
					{
						if(state.ChipPicksFuture[i][0] !=new decimal(0))
						{
							AllValues.Add((int)(state.ChipPicksFuture[i][0]));
						}
					}
				if(state.ChipPicksWinHistory != null)
				{
					for(int i = 0; i<state.ChipPicksWinHistory.Length; i++)
					{
						AllValues.Add((int)(-state.ChipPicksWinHistory[i][0]));
					}
				}
			}
			else
			{
				// On the vampire ending, element 0 is already shown on the picked coffin, so only
				// the rest are revealed.
				for(int i = 1; i<RandVampireValues.Count; i++)
				{
					AllValues.Add(-RandVampireValues[i]);
				}
			}

			// PostReveal tops up the list only while it holds fewer than 14 values, skipping empty
			// rows and zero chips.
			if(state.PostReveal!=null && AllValues.Count<14)
			{
				for(int i = 0; i<state.PostReveal.Length; i++)
				{
					if(state.PostReveal[i].Length>0 && state.PostReveal[i][0]!=new decimal(0))
					{
						AllValues.Add((int)state.PostReveal[i][0]);
					}
				}
			}

			// RevealEffect receives RandValues in box order, skipping the picked box, so ElementAt
			// needs at least 14 values here.
			List<int> RandValues = getRandList(AllValues);


			int count = 0;
			for(int i = 0; i<15; i++)
			{
				GameObject box = BoxRoot.transform.FindChild("boxRoot"+i).FindChild("box").gameObject;
				if(box!=sourceObj)
				{
					StartCoroutine(RevealEffect(box, RandValues.ElementAt(count), shouldClose));
					count++;
				}
			}
			yield return null;
		}

		/// <summary>
		/// Draws random elements without replacement until the source is empty, which empties the
		/// caller's list; for example, [a,b,c] may come back as [c,a,b].
		/// </summary>
		private List<int> getRandList(List<int> listOrigin)
		{
			List<int> randList = new List<int>();
			while(listOrigin!=null && listOrigin.Count>0)
			{
				int index = UnityEngine.Random.Range(0,listOrigin.Count);
				randList.Add(listOrigin.ElementAt(index));
				listOrigin.RemoveAt(index);
			}
			return randList;
		}

		/// <summary>
		/// Collects vampire indices from future picks before PickIndex and from history rows,
		/// stores them shuffled in RandVampireValues, and returns the first one.
		/// </summary>
		private int getRandomVampire()
		{
			List<int> vampireValues = new List<int>();
			//Start from 0, normal every vampire is the negative of PickIndex, but if it is the end of the bonus, the it does not have.
			for(int i = 0; i<PickIndex; i++)
			{
				vampireValues.Add((int)(state.ChipPicksFuture[i][2]));
			}
			if(state.ChipPicksWinHistory != null)
			{
				for(int i = 0; i<state.ChipPicksWinHistory.Length; i++)
				{
					vampireValues.Add((int)(state.ChipPicksWinHistory[i][0]));
				}
			}

			RandVampireValues = getRandList(vampireValues);
			return(RandVampireValues.ElementAt(0));
		}

		/// <summary>
		/// A number of zero or below shows Vampires[-number], so vampire index 0 is encoded as 0; a
		/// positive number shows a chip label. The lid fades to 0.4 alpha, and if shouldClose is
		/// set it is restored after 2 s and the shown object is removed.
		/// </summary>
		IEnumerator RevealEffect(GameObject sourceObj, int number, bool shouldClose = true)
		{
			if(number <=0 )
			{
				GameObject vampire = Instantiate(Vampires[-number]);
				vampire.transform.position = sourceObj.transform.position + Vector3.left*57+Vector3.down*16+ Vector3.back*6;
				vampire.transform.parent = this.transform;
				StartCoroutine(sourceObj.transform.FindChild("top").GetComponent<tk2dBaseSprite>().AlphaTweenTo(0.4f, 0.3f));
				yield return new WaitForSeconds(2f);
				// Under forceCollect the vampires stay visible; the chip labels below do not check
				// forceCollect.
				if(shouldClose && !forceCollect) {
					StartCoroutine(sourceObj.transform.FindChild("top").GetComponent<tk2dBaseSprite>().AlphaTweenTo(1, 0.3f));
					yield return new WaitForSeconds(0.3f);
					Destroy(vampire);
				}
			}
			else
			{
				GameObject text = Instantiate(loadedText);
				text.transform.position = sourceObj.transform.position;
				text.transform.parent = this.transform;
				text.transform.Translate(Vector3.back*6 + Vector3.left*50);
				tk2dTextMesh textScript = text.GetComponent<tk2dTextMesh> ();
				tk2dTextMeshUtils.SetText (textScript, NumberFormatter.FormatNumber (number, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2)+string.Empty);

				StartCoroutine(sourceObj.transform.FindChild("top").GetComponent<tk2dBaseSprite>().AlphaTweenTo(0.4f, 0.3f));
				yield return new WaitForSeconds(2f);
				if(shouldClose) {
					StartCoroutine(sourceObj.transform.FindChild("top").GetComponent<tk2dBaseSprite>().AlphaTweenTo(1, 0.3f));
					yield return new WaitForSeconds(0.2f);
					Destroy(text);
				}
			}
		}

		/// <summary>
		/// Gathers every box at the screen centre with glows hidden, and returns the boxes to their
		/// roots after 1.5 s. It then restores glows and buttons, shows the next multiplier, and
		/// advances PickIndex.
		/// </summary>
		IEnumerator FXShuffle()
		{
			yield return new WaitForSeconds(2f);

			GameObject particle = null;
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()), "FX/Shuffle", delegate(UnityEngine.GameObject intputPrefab) {
				particle = Instantiate(intputPrefab);
				particle.transform.parent = this.transform;
				particle.transform.position = viewAnchors.middleCenter.transform.position + Vector3.left*50f + Vector3.back*20;
			});

			for(int i = 0; i<15; i++)
			{
				Transform box = BoxRoot.transform.FindChild("boxRoot"+i).FindChild("box");
				box.transform.positionTo(0.2f, viewAnchors.middleCenter.transform.position+Vector3.forward*60);
				Transform fx = box.FindChild("CoffinGlow(Clone)");
				if(fx!=null)
				{
					fx.gameObject.SetActive(false);
				}

			}
			yield return new WaitForSeconds(1.5f);
			for(int i = 0; i<15; i++)
			{
				Transform box = BoxRoot.transform.FindChild("boxRoot"+i).FindChild("box");
				box.transform.localPositionTo(0.2f, Vector3.zero);
			}
			yield return new WaitForSeconds(0.2f);

			for(int i = 0; i<15; i++)
			{
				Transform box = BoxRoot.transform.FindChild("boxRoot"+i).FindChild("box");
				Transform fx = box.FindChild("CoffinGlow(Clone)");
				if(fx!=null)
				{
					fx.gameObject.SetActive(true);
				}
			}

			enableAllButtons(true);

			int historyCount = 0;
			if(state.ChipPicksWinHistory!=null)
			{
				historyCount = state.ChipPicksWinHistory.Length;
			}
			NextHint.gameObject.SetActive(true);
			// The next multiplier is the current one plus 1. For example, PickIndex 3 with 10
			// history rows shows 15X, which is also the LAST PICK case.
			tk2dTextMeshUtils.SetText(HintNum, (PickIndex+2+historyCount)+"X");

			if(PickIndex+2+historyCount==15)
			{
				tk2dTextMeshUtils.SetText(NextHint, "LAST PICK");
			}
			Equation.transform.positionTo(0.4f,new Vector3(Equation.transform.position.x, NextHint.transform.position.y, Equation.transform.position.z));
			NextHint.transform.positionTo(0.4f,new Vector3(NextHint.transform.position.x, Equation.transform.position.y, NextHint.transform.position.z));

			// Advancing here, after the buttons are enabled, is what moves CoPicked on to the next
			// ChipPicksFuture entry.
			PickIndex++;
			yield return new WaitForSeconds(1f);
			Destroy(particle);
		}

		public override void Update()
		{
			// Pulses the hint number: (sin(4t)+1)/4 lies between 0 and 0.5, so the scale swings
			// between 1 and 1.5.
			HintNum.transform.localScale = Vector3.one*((float)(System.Math.Sin(Time.time*4f)+1)/4.0f+1.0f);
		}

		//Fake Shuffle
		IEnumerator Shuffle()
		{
			// Shuffles rows with a step that shrinks by 0.05 from 0.37 while it is above 0.07. It
			// then runs 50 moves at the shortest step, grows the step back, and finally enables
			// the buttons.
			yield return new WaitForSeconds(2f);

			float timeStep =  0.37f;
			while(timeStep > 0.07f)
			{
				yield return StartCoroutine(singleShuffle(timeStep));
				timeStep = timeStep- 0.05f;
			}
			for(int i = 0; i<50;i++)
			{
				yield return StartCoroutine(singleShuffle(timeStep));
			}
			while(timeStep < 0.37f)
			{
				yield return StartCoroutine(singleShuffle(timeStep));
				timeStep =  timeStep+ 0.05f;
			}
			enableAllButtons(true);
		}

		//Move single row
		bool lastIsTop = false;
		/// <summary>
		/// Counts how many times in a row the same half has been chosen; lastIsTop starts out
		/// false.
		/// </summary>
		int isTopCount = 0;
		IEnumerator singleShuffle(float timeStep)
		{
			// Chooses the top half (boxes 0 to 9) or the bottom half (5 to 14) with even odds.
			// Once one side has been chosen three times in a row, the next pick is forced to the
			// other side.
			int rand = UnityEngine.Random.Range(0,100);
			bool isTop = rand <=49;
			if(isTop==lastIsTop)
			{
				isTopCount = isTopCount+1;
				if(isTopCount>2)
				{
					isTopCount=0;
					isTop=!isTop;
				}
			}
			else
			{
				isTopCount=0;
			}
			lastIsTop = isTop;
			int start = 0;
			int end = 10;
			if(!isTop)
			{
				start = 5;
				end =15;
			}
			// After reparenting, each box keeps its old world position, so tweening its local
			// position to zero slides it into its new root.
			reparantBoxesOnShuffle(start, end, isTop);
			for(int i = start; i<end; i++)
			{
				BoxRoot.transform.FindChild("boxRoot"+i).FindChild("box").localPositionTo(timeStep, Vector3.zero);
			}
			yield return new WaitForSeconds(timeStep);
		}

		/// <summary>
		/// Moves boxes in two passes. First each box goes under a helper child named new of its
		/// target root, so FindChild("box") on a root cannot find an arriving box before the
		/// resident box has left. Then each box moves from new up to the root, and the new objects
		/// are kept for reuse.
		/// </summary>
		private void reparantBoxesOnShuffle(int start, int end, bool isTop)
		{
			for(int i = start; i<end; i++)
			{
				Transform parentGroup = BoxRoot.transform.FindChild("boxRoot"+getNewIndex(i, isTop));
				if(parentGroup.FindChild("new")==null)
				{
					GameObject newGroup = new GameObject("new");
					newGroup.transform.parent = parentGroup;
					parentGroup = newGroup.transform;
				}
				else
				{
					parentGroup = parentGroup.FindChild("new");
				}
				BoxRoot.transform.FindChild("boxRoot"+i).FindChild("box").parent = parentGroup;
			}
			for(int i = start; i<end; i++)
			{
				Transform parentGroup = BoxRoot.transform.FindChild("boxRoot"+i).FindChild("new").FindChild("box");
				parentGroup.parent = parentGroup.parent.parent;
			}
		}

		/// <summary>
		/// Maps a box to the root it moves to. The top half forms the cycle 0→5→6→7→8→9→4→3→2→1→0
		/// and the bottom half 5→6→7→8→9→14→13→12→11→10→5, so each reparenting pass fills every
		/// root in its range with exactly one box.
		/// </summary>
		private int getNewIndex(int index, bool isTop)
		{
			if(index==0)
			{
				return 5;
			}
			else if(index<=4)
			{
				return index-1;
			}
			else if(index<(9))
			{
				return index+1;
			}
			else if(index==(9))
			{
				if(isTop)
				{
					return 4;
				}
				else
				{
					return 14;
				}
			}
			else if(index==(10))
			{
				return 5;
			}
			else
			{
				return index-1;
			}
		}

		/// <summary>
		/// Ending sequence, run alongside the pick's own animations. After 3.5 s the hints slide
		/// away, ghosts and the win message appear, and the celebration shows MoneyLeft; after
		/// effects are cleared, the view returns to the game.
		/// </summary>
		protected IEnumerator transitionOut()
		{
			yield return new WaitForSeconds(3.5f);
			HintRoot.transform.positionTo(1f, Vector3.down*500f,true);
			yield return AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(GameName()), "FX/WinningGhostsMM", delegate(UnityEngine.GameObject intputPrefab) {
				GameObject instalitedPrefab = Instantiate(intputPrefab);
				instalitedPrefab.transform.parent = viewAnchors.middleCenter.transform;
				instalitedPrefab.transform.localPosition = Vector3.back*20;
			});
			SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MonsterManiacs"), SoundList.monster_bonuswin_message_appear);
			yield return new WaitForSeconds(1.5f);
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coCreateSlotsWinCelebrationTransitionTemp((int)state.MoneyLeft, 0, "BONUS WIN", true));
			yield return new WaitForSeconds(8f);
			yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

			// Winnings are recorded before the transition, and the win is logged to analytics and
			// Leanplum with MoneyLeft.
			GameManagerBase.GetInstance().SetLastBonusGameWinnings((int)state.MoneyLeft);
			EventManager.OnTransitionToGame(GameName(), null, ViewTransition.Type.BONUSGAME_OUT);

			UniversalAnalyticsManager.Instance.LogEventWithParameters(
				ConfigManager.Analytics.GetCommonTrackingEvent (TrackingCommon.BonusWin),
				new Dictionary<string, string> { { "st2", GameName() }, { "st3", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.PickBonus) }, { "v", state.MoneyLeft.ToString() }}
			);
			LeanplumManager.Instance.Track (
				LeanplumEventId.ACTION_NAME_BONUS_WIN,
				new Dictionary<string, object> { { "game", GameName () }, { "bonusGame", ConfigManager.Config.GetGameName(GameName(), CommonConfig.CommonGameTypes.PickBonus) }, { "chips", state.MoneyLeft }} 
			);
		}
	}
}
