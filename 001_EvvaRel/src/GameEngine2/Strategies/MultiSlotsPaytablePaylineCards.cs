/*
 * Builds paytable payline cards for a machine whose reels are split across several containers,
 * drawing a grid for one container's reels only. The flow comes from the base class:
 * CachePaylinePrefab builds a template grid of squares once, and AddCards creates one card per
 * page of paylines and fills it through AddPaylineLayouts. The overridden AddPaylineLayout copies
 * the template and highlights one payline's squares. Unlike the base, it reads the payline count
 * from the current stage's metadata, and it maps each payline index through GetSinglePaylineIndex
 * before looking up its rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	public class MultiSlotsPaytablePaylineCards : PaytablePaylineCards
	{
		public AMultiSlotsReelSetUtilityStrategy MultiSlotsReelSetUtilityStrategy { get; set; }
		public AGameObjectListStrategy GameObjectContainerList { get; set; }

		public MultiSlotsPaytablePaylineCards() 
		{
		}

		public override IEnumerator CachePaylinePrefab()
		{
			if (cachedPaylinesLayout != null)
			{
				yield break;
			}

			yield return GameObjectUtilities.BuildGameObject(
				PaylineLayoutBundleName, PaylineLayoutPathName, returnValue =>
				{
					cachedPaylinesLayout = returnValue;
				}, 
				CardObject,
				Vector3.zero,
				GameObjectUtilities.LAYER.Paytable);

			var squareObject = cachedPaylinesLayout.transform.Find("Square").gameObject;
			squareObject.SetActive(false);

			var squarePosition = squareObject.transform.localPosition;
			// Only the first container's reels become columns: 15 reels across 3 containers gives
			// 15 / 3 = 5, so reels 0 to 4 build squares C0 to C4. Integer division drops any
			// remainder, and the container list must hold at least one object.
			var slotsPerContainer = ReelSetStrategy.SlotReelStrategies.Count / GameObjectContainerList.GameObjects.Count;
			for (int reelIndex = 0; reelIndex < slotsPerContainer; reelIndex++)
			{
				var slotReel = ReelSetStrategy.SlotReelStrategies[reelIndex];
				var rowsNumber = slotReel.ReelBySymbolIndex.Length;
				for (int rowsIndex = 0; rowsIndex < rowsNumber; rowsIndex++)
				{
					var newSquareObject = GameObject.Instantiate(squareObject);
					newSquareObject.name = "C" + reelIndex + "R" + rowsIndex;
					newSquareObject.transform.parent = cachedPaylinesLayout.transform;

					// Rows are centred on local y 0: with an offset of 35 and 3 rows, rows 0, 1
					// and 2 sit at 35, 0 and -35.
					squarePosition.y = (paylineLayoutSquareOffset / 2f) * (rowsNumber - 1) - paylineLayoutSquareOffset * rowsIndex;
					newSquareObject.transform.localPosition = squarePosition;
					newSquareObject.GetComponent<tk2dSprite>().color = InactiveColor;

					newSquareObject.SetActive(true);
				}
				
				squarePosition.x += paylineLayoutSquareOffset;
			}
			
			cachedPaylinesLayout.SetActive(false);
		}

		protected override void AddPaylineLayout(int paylineIndex)
		{
			if (cachedPaylinesLayout != null)
			{
				var paylinesLayoutObject = GameObject.Instantiate(cachedPaylinesLayout);
				paylinesLayoutObject.transform.parent = CardObject.transform;
				paylinesLayoutObject.transform.localPosition = paylineLayoutPosition;
				
				var paylineNumberLabel = paylinesLayoutObject.transform.Find("PaylineNumber").gameObject;
				var label = paylineNumberLabel.GetComponent<tk2dTextMesh>();
				label.SetText((paylineIndex + 1).ToString());

				// The label keeps paylineIndex + 1, but the row pattern comes from the entry
				// GetSinglePaylineIndex returns. Each value in it is a row on reel reelIndex and
				// must name a square built in CachePaylinePrefab.
				var paylineList = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList[MultiSlotsReelSetUtilityStrategy.GetSinglePaylineIndex(paylineIndex)];
				for (int reelIndex = 0; reelIndex < paylineList.Count; reelIndex++)
				{
					var squareName = "C" + reelIndex + "R" + paylineList[reelIndex];
					var square = paylinesLayoutObject.transform.Find(squareName).gameObject;
					var squareSprite = square.GetComponent<tk2dSprite>();
					squareSprite.color = ActiveColor;
				}

				paylinesLayoutObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// Searches for the card view for the paytable and then instantiates the cards adding the paylines
		/// this could be way better without co-routines but unity inheritance doesn't support them
		/// </summary>
		public override IEnumerator AddCards(APaytableDialogStrategy paytableDialogStrategy)
		{
			var ui = paytableDialogStrategy.SliderDialog.transform.Find(paytableDialogStrategy.UIPath);
			if (ui != null 
				&& PaylineLayoutRowsPerPage != 0 
				&& PaylineLayoutColumnsPerPage != 0)
			{
				// The page count comes from the stage's payline list: 50 paylines on the default 6
				// × 5 grid gives ceil(50 / 30) = 2 cards.
				numberOfPaylines = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList.Count;
				var numberOfCards = Mathf.CeilToInt(
					numberOfPaylines / (float)(PaylineLayoutRowsPerPage * PaylineLayoutColumnsPerPage));

				yield return StartCoroutine(CachePaylinePrefab());
				
				for (var paylineCardIterator = 0; paylineCardIterator < numberOfCards; paylineCardIterator++)
				{
					yield return GameObjectUtilities.BuildGameObject(
						BundleName, PathName, 
						returnValue =>
						{
							CardObject = returnValue;
							
							if (CardObject != null)
							{
								CardObject.SetActive(false);
								paytableDialogStrategy.SliderDialog.cards.Add(CardObject);
							}
						},
						null,
						new Vector3(), 
						GameObjectUtilities.LAYER.Paytable);

					if (CardObject != null)
					{
						AddPaylineLayouts(paylineCardIterator);
					}
				}

				// This lays out every card in the shared slider list again, including cards that
				// earlier sub-strategies added, placing them CardXOffset apart.
				for (var i = 0; i < paytableDialogStrategy.SliderDialog.cards.Count; i++)
				{
					paytableDialogStrategy.SliderDialog.cards[i].transform.parent = ui;
					paytableDialogStrategy.SliderDialog.cards[i].transform.localScale = Vector3.one;
					paytableDialogStrategy.SliderDialog.cards[i].transform.localPosition = new Vector3(i * paytableDialogStrategy.CardXOffset, 0, 0);
					paytableDialogStrategy.SliderDialog.cards[i].SetActive(true);
				}
				
				
				ui.localPosition = Vector3.zero;
				paytableDialogStrategy.SliderDialog.UpdateSlider();
			}
		}
	}
}
