/*
 * Fills paytable cards with small grids that each show one payline. CachePaylinePrefab loads a
 * layout prefab once and turns its Square child into a grid of squares named C{reel}R{row}, one
 * column per reel and one square per row, all in the inactive colour; the layout is kept inactive
 * as a template. AddCards then loads one card prefab per page of paylines. AddPaylineLayouts
 * places up to columns × rows numbered copies of the template on each card, with the payline's
 * squares recoloured active. Finally every card in the slider is parented to the dialog's UI node
 * and spread out horizontally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	public class PaytablePaylineCards : APaytableDialogSubStrategy
	{
		/// <summary>
		/// Template built by CachePaylinePrefab and kept inactive. Once it is set, later
		/// CachePaylinePrefab calls return at once; while it is null, AddPaylineLayout places
		/// nothing.
		/// </summary>
		protected GameObject cachedPaylinesLayout;

		/// <summary>
		/// Set by AddCards before any layout is placed; AddPaylineLayouts stops after index
		/// numberOfPaylines - 1.
		/// </summary>
		protected int numberOfPaylines;

		protected GameObject cardObject;

	    protected AReelSetStrategy reelSetStrategy;

		/// <summary>
		/// Position of the next layout on the current card: AddPaylineLayouts moves it and
		/// AddPaylineLayout reads it, so it must be set before each call.
		/// </summary>
		protected Vector3 paylineLayoutPosition = new Vector3();

		protected string bundleName = "main";
		public override string BundleName { 
			get { return bundleName; } 
			set { bundleName = value; } 
		}

		protected string pathName = "prefabs/Paytable/PaylineCard";
		public override string PathName { 
			get { return pathName; } 
			set { pathName = value; } 
		} 

		protected string paylineLayoutBundleName = "main";
		public string PaylineLayoutBundleName { 
			get { return paylineLayoutBundleName; } 
			set { paylineLayoutBundleName = value; } 
		}

		protected string paylineLayoutPathName = "prefabs/Paytable/GE2PaylineLayout";
		public string PaylineLayoutPathName { 
			get { return paylineLayoutPathName; } 
			set { paylineLayoutPathName = value; } 
		}

		/// <summary>
		/// Together with the column count this sets the page size: by default 6 × 5 = 30 paylines
		/// per card.
		/// </summary>
		protected int paylineLayoutRowsPerPage = 6;
		public int PaylineLayoutRowsPerPage { 
			get { return paylineLayoutRowsPerPage; } 
			set { paylineLayoutRowsPerPage = value; } 
		}

		protected int paylineLayoutColumnsPerPage = 5;
		public int PaylineLayoutColumnsPerPage { 
			get { return paylineLayoutColumnsPerPage; } 
			set { paylineLayoutColumnsPerPage = value; } 
		}

		/// <summary>
		/// Position of the first layout on each card. Later layouts in a column step down by
		/// PaylineLayoutYOffset, and each new column moves right by PaylineLayoutXOffset.
		/// </summary>
		protected Vector3 paylineLayoutInitialPosition = new Vector3(50f, 845f, -1f);
		public Vector3 PaylineLayoutInitialPosition { 
			get { return paylineLayoutInitialPosition; } 
			set { paylineLayoutInitialPosition = value; } 
		}

		protected float paylineLayoutXOffset = 300f;
		public float PaylineLayoutXOffset { 
			get { return paylineLayoutXOffset; } 
			set { paylineLayoutXOffset = value; } 
		}

		protected float paylineLayoutYOffset = 150f;
		public float PaylineLayoutYOffset { 
			get { return paylineLayoutYOffset; } 
			set { paylineLayoutYOffset = value; } 
		}
		
		/// <summary>
		/// Spacing between grid squares, used both across reels and down rows.
		/// </summary>
		protected float paylineLayoutSquareOffset = 35f;
		public float PaylineLayoutSquareOffset { 
			get { return paylineLayoutSquareOffset; } 
			set { paylineLayoutSquareOffset = value; } 
		}

		protected Color inactiveColor = new Color(0f, 0.60784316f, 0.8901961f);
		public Color InactiveColor { 
			get { return inactiveColor; } 
			set { inactiveColor = value; } 
		}

		protected Color activeColor = new Color(1f, 0.54509807f, 0.23921569f);
		public Color ActiveColor { 
			get { return activeColor; } 
			set { activeColor = value; } 
		}

		public AReelSetStrategy ReelSetStrategy { 
			get { return reelSetStrategy; } 
			set { reelSetStrategy = value; } 
		}

		public override GameObject CardObject { 
			get { return cardObject; } 
			set { cardObject = value; } 
		}

		public PaytablePaylineCards() 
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
	
				}, CardObject, 
				Vector3.zero,
				GameObjectUtilities.LAYER.Paytable);

			// The layout prefab must have children named Square and PaylineNumber. The original
			// Square stays inactive as the copy source.
			var squareObject = cachedPaylinesLayout.transform.Find("Square").gameObject;
			squareObject.SetActive(false);

			// Columns start at the template square's x and move right by the square offset per
			// reel: with 35 and 5 reels they sit at x0, x0 + 35, up to x0 + 140.
			var squarePosition = squareObject.transform.localPosition;
			var reelsCount = this.ReelSetStrategy.SlotReelStrategies.Count;
			for (int reelIndex = 0; reelIndex < reelsCount; reelIndex++)
			{
				var slotReel = this.ReelSetStrategy.SlotReelStrategies[reelIndex];
				var rowsNumber = slotReel.ReelBySymbolIndex.Length;

				for (int rowsIndex = 0; rowsIndex < rowsNumber; rowsIndex++)
				{
					var newSquareObject = GameObject.Instantiate(squareObject);
					// AddPaylineLayout finds squares by these names, so the format must match its
					// lookup.
					newSquareObject.name = "C" + reelIndex + "R" + rowsIndex;
					newSquareObject.transform.parent = cachedPaylinesLayout.transform;

					// Rows are centred on local y 0: with an offset of 35 and 4 rows, y is 52.5,
					// 17.5, -17.5 and -52.5.
					squarePosition.y = (paylineLayoutSquareOffset / 2f) * (rowsNumber - 1) - paylineLayoutSquareOffset * rowsIndex;
					newSquareObject.transform.localPosition = squarePosition;
					newSquareObject.GetComponent<tk2dSprite>().color = InactiveColor;

					newSquareObject.SetActive(true);
				}

				squarePosition.x += paylineLayoutSquareOffset;
			}

			cachedPaylinesLayout.SetActive(false);
		}

		/// <summary>
		/// Places the layouts for card cardIndex column by column. The first payline is cardIndex ×
		/// columns × rows, each layout sits PaylineLayoutYOffset below the one above it, and after
		/// each column x moves right by PaylineLayoutXOffset while y returns to the start. With the
		/// defaults, card 1 starts at payline 30 at (50, 845), the next layout goes to (50, 695),
		/// and the second column begins at (350, 845). Both loops stop once the index passes
		/// numberOfPaylines - 1, so the last card may be only partly filled.
		/// </summary>
		protected void AddPaylineLayouts(int cardIndex)
		{
			var paylineIndex = cardIndex * PaylineLayoutColumnsPerPage * PaylineLayoutRowsPerPage;
			
			paylineLayoutPosition = PaylineLayoutInitialPosition;
			for (int i = 0; i < PaylineLayoutColumnsPerPage; i++)
			{
				if (paylineIndex > numberOfPaylines - 1)
				{
					break;
				}
				
				for (int j = 0; j < PaylineLayoutRowsPerPage; j++)
				{
					if (paylineIndex > numberOfPaylines - 1)
					{
						break;
					}

					AddPaylineLayout(paylineIndex);
					paylineLayoutPosition.y -= paylineLayoutYOffset;
					paylineIndex++;
				}

				paylineLayoutPosition.x += paylineLayoutXOffset;
				paylineLayoutPosition.y = PaylineLayoutInitialPosition.y;
			}
		}

		/// <summary>
		/// create one instance of a payline layout and parent it to current card.
		/// </summary>
		/// <param name="paylineIndex">Payline index.</param>
		protected virtual void AddPaylineLayout(int paylineIndex)
		{
			// create one instance of a payline layout and parent it to current card
			if (cachedPaylinesLayout != null)
			{
				// Copies come from the inactive template and are shown only after their squares
				// are coloured. The label is 1-based, so index 0 reads 1.
				var paylinesLayoutObject = GameObject.Instantiate(cachedPaylinesLayout);
				paylinesLayoutObject.transform.parent = CardObject.transform;
				paylinesLayoutObject.transform.localPosition = paylineLayoutPosition;

				var paylineNumberLabel = paylinesLayoutObject.transform.Find("PaylineNumber").gameObject;
				var label = paylineNumberLabel.GetComponent<tk2dTextMesh>();
				label.SetText((paylineIndex + 1).ToString());

				// Each entry is the row on reel reelIndex, so the payline [1, 0, 2] lights C0R1,
				// C1R0 and C2R2. Every entry must name a square that CachePaylinePrefab built.
				var paylineArray = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList[paylineIndex];
				var reelsCount = paylineArray.Count;
				for (int reelIndex = 0; reelIndex < reelsCount; reelIndex++)
				{
					var squareName = "C" + reelIndex + "R" + paylineArray[reelIndex];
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
			// Nothing is built if the UI path is missing under the dialog or a page has zero rows
			// or columns; the zero check also keeps the page count from dividing by zero.
			var ui = paytableDialogStrategy.SliderDialog.transform.Find(paytableDialogStrategy.UIPath);
			if (ui != null 
				&& PaylineLayoutRowsPerPage != 0 
				&& PaylineLayoutColumnsPerPage != 0)
			{
				// The page count uses the game configuration's payline count: 45 paylines at 30
				// per card gives ceil(1.5) = 2 cards.
				numberOfPaylines = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.NumberOfPaylines;
				var numberOfCards = Mathf.CeilToInt(
					numberOfPaylines / (float)(PaylineLayoutRowsPerPage * PaylineLayoutColumnsPerPage));

				// The template must exist before any card asks for layouts.
				yield return StartCoroutine(CachePaylinePrefab());
				
				for (int paylineCardIterator = 0; paylineCardIterator < numberOfCards; paylineCardIterator++)
				{
					// Each new card replaces CardObject, and AddPaylineLayouts uses it as the
					// parent, so layouts go onto the card just built. If a card fails to build,
					// nothing is added to the list and that page's paylines are skipped.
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

				// Every card in the shared list is reparented and moved, including cards from
				// earlier sub-strategies, so card i ends at x = i × CardXOffset.
				for (int i = 0; i < paytableDialogStrategy.SliderDialog.cards.Count; i++)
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
