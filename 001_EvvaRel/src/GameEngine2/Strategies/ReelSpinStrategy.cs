using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
	public class ReelSpinStrategy : AReelSpinStrategy
	{			
		protected List<float> initialStartYPositions;
		protected List<float> spinningStartYPositions;
		protected List<float> introStartYPositions;
		protected float introPositonDelta;

		protected delegate float EasingFunction(float t, float b, float c, float d);

		protected List<int> reelBySymbolIndexList = new List<int>();
		protected List<int> reelPaddingBeforeList = new List<int>();
		protected List<int> reelPaddingAfterList = new List<int>();
		protected List<int> tearSymbolsList = new List<int>();
		protected List<List<int>> tallSymbolsList = new List<List<int>>();
		protected float extraMiddleSpinTime;
		protected ASlotReelStrategy slotReelStrategy;
		protected ReelSpinConfiguration configurationData;
		protected AdditionalReelSpinSubStrategiesStrategy additionalSubStrategies;
		protected List<AReelSpinSubStrategy> subStrategies = new List<AReelSpinSubStrategy>();
		protected List<int> reelStrip = new List<int>();
		protected int reelStripIndex = -1;
		protected bool isSpinning;
		protected bool isLastMove;
		protected float symbolPositionDelta;
		private bool spinComplete;

		public ReelSpinStrategy()
		{

		}
		
		public override void Init(ASlotReelStrategy slotReelStrategy, List<int> reelStrip)
		{
			this.SlotReelStrategy = slotReelStrategy;
			this.ReelStrip = reelStrip;

			// This is usually 0 as we usually try to read this from the config.
			if (this.SymbolPositionDelta == 0)
			{
				this.SymbolPositionDelta = this.ConfigurationData.SymbolPositionDelta;
			}

			// If config yield still 0, calculate the delta:
			if (this.SymbolPositionDelta == 0) 
			{
				int symbolCount = this.SlotReelStrategy.SlotSymbolStrategies.Count;
				
				Vector3 topSlotPos = this.SlotReelStrategy.SlotSymbolStrategies[0].LocalPosition;
				Vector3 bottomSlotPos = this.SlotReelStrategy.SlotSymbolStrategies[symbolCount - 1].LocalPosition;
				
				// Even spacing between the top and bottom slots. Example: 5 slots with y at 200
				// and -200 give (200 - -200) / 4 = 100. This divides by zero if there is only one
				// slot.
				this.SymbolPositionDelta = (topSlotPos.y - bottomSlotPos.y) / (symbolCount - 1);
			}

			// Generate some required lists:
			this.initialStartYPositions = this.SlotReelStrategy.SlotSymbolStrategies
				.Select(slotSymbol => slotSymbol.LocalPosition.y).ToList();
			
			// Spins begin one symbol delta above the resting positions. Every spin step then eases
			// down by one delta, back onto the resting row.
			this.spinningStartYPositions = this.SlotReelStrategy.SlotSymbolStrategies
				.Select(slotSymbol => slotSymbol.LocalPosition.y + SymbolPositionDelta).ToList();
			
			// The intro starts the whole reel one full column height above its resting place.
			// PlayIntro drops it by the same amount.
			this.introPositonDelta = this.SymbolPositionDelta * this.SlotReelStrategy.SlotSymbolStrategies.Count;
			
			this.introStartYPositions = this.SlotReelStrategy.SlotSymbolStrategies
				.Select(slotSymbol => slotSymbol.LocalPosition.y + this.introPositonDelta).ToList();

			// Both lists are built from the symbol names of slot 0, so every slot is assumed to
			// share the same SymbolNames ordering.
			CreateTallSymbolsList();
			CreateTearSymbolsList();

			// Default the reel strip index to a random value if the value is not already set:
			if (this.ReelStripIndex == -1)
			{
				ResetReelStripIndex();
			}

			// Add in the common substrategies specified in the configuration data:
			if (this.ConfigurationData != null && this.ConfigurationData.CommonSubStrategies != null)
			{
				this.SubStrategies.AddRange(this.ConfigurationData.CommonSubStrategies);
			}

			// Add in the additional substrategies specified in the 'AdditionalSubStrategies' property.
			if (this.AdditionalSubStrategies != null && this.AdditionalSubStrategies.AdditionalSubStrategies != null)
			{
				this.SubStrategies.AddRange(this.AdditionalSubStrategies.AdditionalSubStrategies);
			}

			// Init each substrategy (both common substrategies and additional substrategies) with the current ReelSpinStrategy object.
			// Now we have all the substrategies, we can run their Init functions.
			if (this.SubStrategies != null)
			{
				foreach (AReelSpinSubStrategy substrategy in this.SubStrategies)
				{
					substrategy.Init(this);
				}
			}
		}

		protected virtual float BeginningEasing(float t, float b, float c, float d)
		{
			float cutoffPercent1 = 0.6f; // Controls the first attack of the easing function
			float cutoffPercent2 = 0.9f; // Controls the second attack of the easing function
			
			// Three phases over d. Up to 60% of d it moves linearly from b by half a symbol delta
			// times BeginningEasingAdjustment. From 60% to 90% it holds there. The last 10% covers
			// the rest of c. Example: with delta 100, adjustment 1, c = -100, it rises to b+50,
			// holds, then drops to b-100.
			if (t < d * cutoffPercent1)
			{
				return GoEaseLinear.EaseNone(t, b, this.SymbolPositionDelta * 0.5f * this.ConfigurationData.BeginningEasingAdjustment, d * cutoffPercent1);
			}
			
			if (t < d * cutoffPercent2)
			{
				return GoEaseLinear.EaseNone(d * cutoffPercent1, b, this.SymbolPositionDelta * 0.5f * this.ConfigurationData.BeginningEasingAdjustment, d * cutoffPercent1);
			}
			
			return GoEaseLinear.EaseNone(t - d * cutoffPercent2,
			                             b + this.SymbolPositionDelta * 0.5f * this.ConfigurationData.BeginningEasingAdjustment,
			                             -(this.SymbolPositionDelta * 0.5f * this.ConfigurationData.BeginningEasingAdjustment) + c,
			                             d - d * cutoffPercent2);
		}

		protected float EndingEasing(float t, float b, float c, float d)
		{
			float tMod = c;
			
			float tModT = (t / d) - 1;
			t = tModT;
			
			return tMod * (tModT * t * ((this.ConfigurationData.EndingEasingAdjustment + 1) * t + this.ConfigurationData.EndingEasingAdjustment) + 1) + b;
		}
		
		protected void easeSlotSymbols(float currentTime, List<float> beginningValues, float changeInValue, float duration, EasingFunction easingFunction)
		{
			// A zero change means each symbol moves towards the start value of the next symbol
			// rather than by a fixed amount. The final symbol keeps the change worked out for the
			// one before it, because it has no next value.
			bool absoluteMove = false;

			if (changeInValue == 0)
			{
				absoluteMove = true;
			}

			Vector3 localPosition;
			for (int i = 0; i < this.SlotReelStrategy.SlotSymbolStrategies.Count; i++)
			{
				localPosition = this.SlotReelStrategy.SlotSymbolStrategies[i].LocalPosition;

				if (absoluteMove)
				{
					if (i < beginningValues.Count - 1)
					{
						changeInValue = beginningValues[i + 1] - beginningValues[i];
					}

					localPosition.y = easingFunction(currentTime, beginningValues[i], changeInValue, duration);
				}
				else
				{
					localPosition.y = easingFunction(currentTime, beginningValues[i], changeInValue, duration);
				}
				this.SlotReelStrategy.SlotSymbolStrategies[i].LocalPosition = localPosition;
			}
		}

		protected void CreateTallSymbolsList()
		{
			// Get get the first ASlotSymbolStrategy so we can find 
			// it's SymbolNames property.
			// The SymbolNames in the first ASlotSymbolStrategy is 
			// the reference to all the slot symbol names.
			ASlotSymbolStrategy firstSlotSymbolStrategy = this.SlotReelStrategy.SlotSymbolStrategies[0];
			List<string> processedTallSymbolNames = new List<string>();

			// Go through all symbol names and check to see if they contain 
			// the configured ConfigurationData.TallSymbolDigitSeparator.
			// If they do, create a "tall symbol" out of it.
			for (int i = 0; i < firstSlotSymbolStrategy.SymbolNames.Count; i++)
			{
				string symbolName = firstSlotSymbolStrategy.SymbolNames[i];
				List<string> symbolNamesSplit = symbolName.Split(this.ConfigurationData.TallSymbolDigitSeparator.ToCharArray()).ToList();

				int tierNumber;

				// A name counts as part of a tall symbol only when its text after the last
				// separator parses as an integer. The separator characters are removed by the
				// join. Parts are then collected from tier 0 upward and stop at the first missing
				// tier, so a name with no tier 0 gives an empty list.
				if (symbolNamesSplit.Count > 1 && int.TryParse(symbolNamesSplit[symbolNamesSplit.Count - 1], out tierNumber))
				{
					symbolNamesSplit.RemoveAt(symbolNamesSplit.Count - 1);
					string processedTallSymbolName = string.Join(string.Empty, symbolNamesSplit.ToArray());

					// This is a tall symbol we've already processed - skip to the next handling.
					if (processedTallSymbolNames.Contains(processedTallSymbolName))
					{
						continue;
					}

					List<int> currentTallSymbol = new List<int>();
					
					int currentTierNumber = 0;
					string testForTierSymbolName = processedTallSymbolName + this.ConfigurationData.TallSymbolDigitSeparator + currentTierNumber.ToString();

					while (firstSlotSymbolStrategy.SymbolNames.Contains(testForTierSymbolName))
					{
						currentTallSymbol.Add(firstSlotSymbolStrategy.SymbolNames.IndexOf(testForTierSymbolName));
						currentTierNumber++;
						testForTierSymbolName = processedTallSymbolName + this.ConfigurationData.TallSymbolDigitSeparator + currentTierNumber.ToString();
					}
					
					this.tallSymbolsList.Add(currentTallSymbol);
					
					processedTallSymbolNames.Add(processedTallSymbolName);
				}
			}
		}

		protected void CreateTearSymbolsList()
		{
			// Get get the first ASlotSymbolStrategy so we can find 
			// it's SymbolNames property.
			// The SymbolNames in the first ASlotSymbolStrategy is 
			// the reference to all the slot symbol names.
			ASlotSymbolStrategy firstSlotSymbolStrategy = this.SlotReelStrategy.SlotSymbolStrategies[0];

			for (int i = 0; i < firstSlotSymbolStrategy.SymbolNames.Count; i++)
			{
				string symbolName = firstSlotSymbolStrategy.SymbolNames[i];
				List<string> symbolNamesSplit = symbolName.Split(this.ConfigurationData.TallSymbolDigitSeparator.ToCharArray()).ToList();

				int tierNumber;

				// Tear symbols are every tall-symbol part except tier 0. If one of these showed at
				// the top of a stopped reel, its tall symbol would be cut off.
				if (symbolNamesSplit.Count > 1 && int.TryParse(symbolNamesSplit[symbolNamesSplit.Count - 1], out tierNumber) && tierNumber > 0)
				{
					this.tearSymbolsList.Add(i);
				}
			}
		}

		public void CreatePaddingLists(int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter)
		{
			this.reelBySymbolIndexList = reelBySymbolIndex.ToList();
			
			if (this.ConfigurationData.UseBackEndPadding)
			{
				this.reelPaddingBeforeList = reelPaddingBefore.ToList();
				this.reelPaddingAfterList = reelPaddingAfter.ToList();
				return;
			}
			
			this.reelPaddingBeforeList = new List<int>();
			this.reelPaddingAfterList = new List<int>();
			
			// Without back-end padding, the padding is derived from the result. If the top result
			// symbol is the middle of a tall symbol, the parts above it become the before padding.
			// If the bottom result symbol is not the last part, the parts below it become the
			// after padding. Example: the top shows tier 2 of [a0,a1,a2], so the before padding is
			// [a0,a1].
			int symbolIndex = reelBySymbolIndexList[0];
			
			foreach (List<int> tallSymbol in tallSymbolsList)
			{
				int symbolIndexPos = tallSymbol.IndexOf(symbolIndex);
				
				if (symbolIndexPos > 0 && reelPaddingBeforeList.Count == 0)
				{
					reelPaddingBeforeList = tallSymbol.Take(symbolIndexPos).ToList();
					break;
				}
			}
			
			symbolIndex = reelBySymbolIndexList[reelBySymbolIndexList.Count - 1];
			
			foreach (List<int> tallSymbol in tallSymbolsList)
			{
				int symbolIndexPos = tallSymbol.IndexOf(symbolIndex);
				
				if (symbolIndexPos >= 0 && symbolIndexPos < tallSymbol.Count - 1 && reelPaddingAfterList.Count == 0)
				{
					reelPaddingAfterList = tallSymbol.Skip(symbolIndexPos + 1).ToList();
					break;
				}
			}
		}

		// Picks a random reel strip index. If the symbol there is part of a
		// tall symbol, the index is stepped back until it is past that tall
		// symbol, so a tall symbol is never started in the middle.
		protected void ResetReelStripIndex()
		{
			// The upper bound of Random.Range for ints is exclusive, so the last strip entry is
			// never picked here. Stepping back can still wrap onto it.
			ReelStripIndex = Random.Range(0, ReelStrip.Count - 1);

			int bottomSymbolIndex = this.ReelStrip[this.ReelStripIndex];

			foreach (List<int> tallSymbol in this.tallSymbolsList)
			{
				int symbolIndexPos = tallSymbol.IndexOf(bottomSymbolIndex);
				
				if (symbolIndexPos >= 0)
				{
					// This can only end if the strip holds some symbol that is not part of this
					// tall symbol. A strip made entirely of its parts would loop forever.
					while (symbolIndexPos >= 0)
					{
						this.ReelStripIndex--;
						
						if (this.ReelStripIndex < 0)
						{
							this.ReelStripIndex = this.ReelStrip.Count - 1;
						}
						
						bottomSymbolIndex = this.ReelStrip[this.ReelStripIndex];
						symbolIndexPos = tallSymbol.IndexOf(bottomSymbolIndex);
					}
					
					break;
				}
			}
		}

		#region Public Properties

		public override ASlotReelStrategy SlotReelStrategy {
			get {
				return slotReelStrategy;
			}
			set {
				slotReelStrategy = value;
			}
		}

		public override ReelSpinConfiguration ConfigurationData {
			get {
				return configurationData;
			}
			set {
				configurationData = value;
			}
		}

		public AdditionalReelSpinSubStrategiesStrategy AdditionalSubStrategies {
			get {
				return additionalSubStrategies;
			}
			set {
				additionalSubStrategies = value;
			}
		}

		public override List<AReelSpinSubStrategy> SubStrategies {
			get {
				return subStrategies;
			}
			set {
				subStrategies = value;
			}
		}

		public override List<int> ReelStrip {
			get {
				return reelStrip;
			}
			set {
				reelStrip = value;
			}
		}

		public override int ReelStripIndex {
			get {
				return reelStripIndex;
			}
			set {
				reelStripIndex = value;
			}
		}

		public override bool IsSpinning {
			get {
				return isSpinning;
			}
			set {
				isSpinning = value;
			}
		}

		public override bool IsLastMove {
			get {
				return isLastMove;
			}
			set {
				isLastMove = value;
			}
		}

		public override float SymbolPositionDelta {
			get {
				return symbolPositionDelta;
			}
			set {
				symbolPositionDelta = value;
			}
		}

		#endregion

		#region Public Methods

		// Start the reel spinning.
		// These can used so that we can start the reels spinning 
		// and keep them spinning until the spin result is received.
		public override IEnumerator StartSpin()
		{
			// Start any substrategies first:
			if (this.SubStrategies != null)
			{
				foreach (AReelSpinSubStrategy substrategy in this.SubStrategies)
				{
					StartCoroutine(substrategy.StartSpin(this));
				}
			}

			this.isReelStopped = false;
			this.IsSpinning = true;
			this.extraMiddleSpinTime = 0f;

			MakeLastSlotSymbolFirst();

			// Drops the innermost SpinResultPaddingBeforeCount entries of before padding. These
			// are the ones nearest the visible rows, so only the outer parts are fed in while
			// spinning.
			for (int i = 0; i < ReelSpinConfiguration.SpinResultPaddingBeforeCount; ++i)
			{
				if (reelPaddingBeforeList.Count > 0)
				{
					reelPaddingBeforeList.RemoveAt(reelPaddingBeforeList.Count - 1);
				}
			}
			int symbolIndex = -1;

			if (reelPaddingBeforeList.Count > 0)
			{
				symbolIndex = reelPaddingBeforeList[reelPaddingBeforeList.Count - 1];
				reelPaddingBeforeList.RemoveAt(reelPaddingBeforeList.Count - 1);
			}

			SetFirstSlotSymbol(symbolIndex);

			yield return StartCoroutine(DoSpinBeginning());
			StartCoroutine(ContinueSpin());
			yield return null;
		}

		public override IEnumerator ContinueSpin()
		{
			// Start any substrategies first:
			if (this.SubStrategies != null)
			{
				foreach (AReelSpinSubStrategy substrategy in this.SubStrategies)
				{
					StartCoroutine(substrategy.ContinueSpin(this));
				}
			}

			this.spinComplete = false;

			while (this.IsSpinning)
			{
				MakeLastSlotSymbolFirst();

				int symbolIndex = -1;
				
				if (reelPaddingBeforeList.Count > 0)
				{
					symbolIndex = reelPaddingBeforeList[reelPaddingBeforeList.Count - 1];
					reelPaddingBeforeList.RemoveAt(reelPaddingBeforeList.Count - 1);
				}
				
				SetFirstSlotSymbol(symbolIndex);

				yield return StartCoroutine(DoSpinMiddle());
			}
			this.spinComplete = true;
		}

		// Finally stop the reel after the server has responded and after the 
		// ContinueSpin() function has been called a few times:
		public override IEnumerator StopSpin(int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter)
		{
			this.CreatePaddingLists(reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter);

			this.IsSpinning = false;

			// Wait one frame for the last ContinueSpin() execution to finish.
			yield return null;
			
			// Stop any substrategies first:
			if (this.SubStrategies != null)
			{
				foreach (AReelSpinSubStrategy substrategy in this.SubStrategies)
				{
					StartCoroutine(substrategy.StopSpin(this, reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter));
				}
			}
			
			// Waits for ContinueSpin to leave its loop, so its last DoSpinMiddle step is not still
			// moving the symbols while the result is fed in.
			while (!this.spinComplete)
			{
				yield return null;
			}

			ASlotSymbolStrategy topSlotSymbol = this.SlotReelStrategy.SlotSymbolStrategies[0];
			int symbolIndex = topSlotSymbol.SymbolNames.IndexOf(topSlotSymbol.CurrentSymbolName);
			
			// If the current top symbol is one of the tear symbols (they tear, so we shouldn't see them 
			// on reels that are about to stop, but may be at the top of a reel based on the current reel strip index)
			// spin through them until we get to a sensible looking reel position.
			while (this.tearSymbolsList.Contains(symbolIndex))
			{
				MakeLastSlotSymbolFirst();
				SetFirstSlotSymbol(-1, -1, -1, false);
				
				yield return StartCoroutine(DoSpinMiddle());
				
				topSlotSymbol = this.SlotReelStrategy.SlotSymbolStrategies[0];
				symbolIndex = topSlotSymbol.SymbolNames.IndexOf(topSlotSymbol.CurrentSymbolName);
			}
			int i = 0;
			
			// Symbols enter at the top, so the feed is bottom-up: after padding from its last
			// entry, then the result rows from the last row, then before padding. When the reel
			// stops, they sit in reading order.
			for (i = reelPaddingAfterList.Count - 1; i >= 0; --i)
			{
				symbolIndex = reelPaddingAfterList[i];
				
				MakeLastSlotSymbolFirst();
				
				SetFirstSlotSymbol(symbolIndex, -1, -1, false);
				
				yield return StartCoroutine(DoSpinMiddle());
			}
			
			for (i = reelBySymbolIndex.Length - 1; i >= 0; --i)
			{
				symbolIndex = reelBySymbolIndex[i];
				
				MakeLastSlotSymbolFirst();
				
				SetFirstSlotSymbol(symbolIndex, this.SlotReelStrategy.ReelIndex, i);
				
				yield return StartCoroutine(DoSpinMiddle());
			}
			
			int count = ReelSpinConfiguration.SpinResultPaddingBeforeCount - 1;
			
			// Exactly SpinResultPaddingBeforeCount more symbols are fed in, whatever the list
			// length. When the list runs out, -1 takes strip symbols instead. The last one uses
			// the ending ease plus delay instead of a plain step.
			for (i = reelPaddingBeforeList.Count - 1; count >= 0; --i, --count)
			{
				symbolIndex = i >= 0 ? reelPaddingBeforeList[i] : -1;
				
				MakeLastSlotSymbolFirst();
				
				SetFirstSlotSymbol(symbolIndex, -1, -1, false);
				
				if (count == 0)
				{
					// Not awaited, so the ending ease and DoEndingDelay run at the same time. The
					// stop waits only for the delay.
					StartCoroutine(DoSpinEnding());
					yield return StartCoroutine(DoEndingDelay());
				}
				else
				{
					yield return StartCoroutine(DoSpinMiddle());
				}
			}
			
			for (i = 0; i < reelBySymbolIndex.Length; ++i)
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.SlotReelRemovePlug, new List<int>() { this.SlotReelStrategy.ReelIndex, i });
			}
			
			this.isReelStopped = true;

			yield return null;
		}
		
		// A synchronous alternative to the StopSpin function above.
		// This is required by the Auto Runner which needs to manually set the index of
		// each reel where the previous reel animation has completed, which may not be the
		// default progressive stop index.
		public override void DisplayOutcome(int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter)
		{
			this.CreatePaddingLists(reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter);
			
			int i = 0;
			int symbolIndex = 0;
			int paddingIndex = -1;
			
			// We define all the special padding counts as constants in ReelSpinConfiguration.
			// This allows us to tweak their values at a later date.
			int symbolSlotIndex = this.SlotReelStrategy.SlotSymbolStrategies.Count - 1;
			int afterPaddingCount = ReelSpinConfiguration.SpinResultPaddingAfterCount;
			int beforePaddingCount = ReelSpinConfiguration.SpinResultPaddingBeforeCount;
			
			// When the padding constants are not used, we use all passed 
			// parameter counts instead of the above constants.
			if (!ReelSpinConfiguration.UsePaddingConstants)
			{
				afterPaddingCount = reelPaddingAfter.Length;
				beforePaddingCount = reelPaddingBefore.Length;
			}
			
			// Number of after-padding slots that must come from the strip, because the after
			// padding list is shorter than afterPaddingCount. The strip positions are read forward
			// from ReelStripIndex.
			int downCounter = afterPaddingCount - this.reelPaddingAfterList.Count;
			
			// The order we're setting these symbols is quite important:
			
			// 1) The after padding must be set first:
			for (i = afterPaddingCount - 1; i >= 0; --i)
			{
				
				if (this.reelPaddingAfterList.Count - 1 - i >= 0)
				{
					symbolIndex = this.reelPaddingAfterList[this.reelPaddingAfterList.Count - 1 - i];
				}
				else
				{
					paddingIndex = (this.ReelStripIndex + downCounter) % this.ReelStrip.Count;
					symbolIndex = this.ReelStrip[paddingIndex];
					--downCounter;
				}
				
				SetSlotSymbol(symbolSlotIndex, symbolIndex, -1, -1, false);
				
				--symbolSlotIndex;
			}
			
			// 2) The reelBySymbolIndex must be set next:
			for (i = reelBySymbolIndex.Length - 1; i >= 0; --i)
			{
				symbolIndex = reelBySymbolIndex[i];
				
				SetSlotSymbol(symbolSlotIndex, symbolIndex, this.SlotReelStrategy.ReelIndex, i);
				
				--symbolSlotIndex;
			}
			
			// 3) The before padding may be set last:
			paddingIndex = this.reelPaddingBeforeList.Count - 1;
			
			for (i = 0; i < beforePaddingCount; ++i)
			{
				symbolIndex = paddingIndex >= 0 ? this.reelPaddingBeforeList[paddingIndex] : -1;
				
				SetSlotSymbol(symbolSlotIndex, symbolIndex, -1, -1, false);
				
				--symbolSlotIndex;
				--paddingIndex;
			}
		}

		public override IEnumerator DoSpinBeginning()
		{
			// Start any substrategies first:
			if (this.SubStrategies != null)
			{
				foreach (AReelSpinSubStrategy substrategy in this.SubStrategies)
				{
					StartCoroutine(substrategy.DoSpinBeginning(this));
				}
			}

			float currentTime = 0f;

			while (currentTime < this.ConfigurationData.BeginningSpinTime)
			{
				easeSlotSymbols(currentTime, this.spinningStartYPositions, 
				                -this.SymbolPositionDelta, 
				                this.ConfigurationData.BeginningSpinTime, 
				                this.BeginningEasing);

				// Each frame step is capped at 1/30 s. A long frame therefore slows the start
				// rather than skipping it.
				float timeDelta = Time.deltaTime > 1f / 30f ? 1f / 30f : Time.deltaTime;
				currentTime += timeDelta;
				yield return null;
			}

			// Time overrun past the end of the phase is carried into the next DoSpinMiddle, so the
			// reel speed stays continuous. It is wrapped to be less than one MiddleSpinTime.
			this.extraMiddleSpinTime = (currentTime - this.ConfigurationData.BeginningSpinTime) > 0 ? 
				(currentTime - this.ConfigurationData.BeginningSpinTime) : 0;

			if (this.extraMiddleSpinTime > this.ConfigurationData.MiddleSpinTime)
			{
				this.extraMiddleSpinTime = this.extraMiddleSpinTime % this.ConfigurationData.MiddleSpinTime;
			}
		}

		public override IEnumerator DoSpinMiddle()
		{
			// Starts part way through this step when the previous phase overran.
			float currentTime = this.extraMiddleSpinTime;
			
			// Start any substrategies first:
			if (this.SubStrategies != null)
			{
				foreach (AReelSpinSubStrategy substrategy in this.SubStrategies)
				{
					StartCoroutine(substrategy.DoSpinMiddle(this));
				}
			}
			
			while (currentTime < this.ConfigurationData.MiddleSpinTime)
			{
				easeSlotSymbols(currentTime, this.spinningStartYPositions, 0f, 
				                this.ConfigurationData.MiddleSpinTime, GoEaseLinear.EaseNone);

				float timeDelta = Time.smoothDeltaTime;
				currentTime += timeDelta;
				yield return null;
			}

			this.extraMiddleSpinTime = (currentTime - this.ConfigurationData.MiddleSpinTime) > 0 ? (currentTime - this.ConfigurationData.MiddleSpinTime) : 0;
			
			if (this.extraMiddleSpinTime > this.ConfigurationData.MiddleSpinTime)
			{
				this.extraMiddleSpinTime = this.extraMiddleSpinTime % this.ConfigurationData.MiddleSpinTime;
			}
		}
		
		public override IEnumerator DoSpinEnding()
		{
			float currentTime = 0f;
			// The stop length varies from 0.8 to 1.3 of EndingSpinTime, so reels do not land in
			// lockstep.
			float internalEndingSpinTime = this.ConfigurationData.EndingSpinTime * Random.Range(0.8f, 1.3f);
			
			// Start any substrategies first:
			if (this.SubStrategies != null)
			{
				// This runs before the loop, so every substrategy's DoSpinEnding is started
				// once per stop.
				foreach (AReelSpinSubStrategy substrategy in this.SubStrategies)
				{
					StartCoroutine(substrategy.DoSpinEnding(this));
				}
			}

			while (currentTime < internalEndingSpinTime)
			{

				easeSlotSymbols(currentTime, this.spinningStartYPositions, 
				                -this.SymbolPositionDelta, 
				                internalEndingSpinTime, 
				                this.EndingEasing);

				float timeDelta = Time.smoothDeltaTime;
				currentTime += timeDelta;

				yield return null;
			}

			// Here we call one last time the easeSlotSymbols() with as the currentTime.
			// This ensures that the positions are where we need them to be.
			// We do this by setting the endTime param to 1.  If we didn't do this, 
			// the above while loop often exits with the currentTime lots under the endTime 
			// and results in the easing being applied at an invalid time 
			// which has the effect of displacing the symbols on the reel.
			easeSlotSymbols(1f, this.spinningStartYPositions,
			                -this.SymbolPositionDelta, 
			                1f, 
			                this.EndingEasing);

			yield return null;
		}
		
		public override IEnumerator DoEndingDelay()
		{
			// Start any substrategies first:
			if (this.SubStrategies != null)
			{
				foreach (AReelSpinSubStrategy substrategy in this.SubStrategies)
				{
					StartCoroutine(substrategy.DoEndingDelay(this));
				}
			}

			float currentTime = 0f;
			
			while (currentTime < this.ConfigurationData.EndingDelayTime)
			{
				float timeDelta = Time.smoothDeltaTime;
				
				currentTime += timeDelta;

				yield return null;
			}

			yield return null;
		}

		public override void MakeLastSlotSymbolFirst()
		{
			ASlotSymbolStrategy lastSymbol = this.SlotReelStrategy.SlotSymbolStrategies.Last();
			ASlotSymbolStrategy firstSymbol = this.SlotReelStrategy.SlotSymbolStrategies[0];
			
			// The last symbol is moved to one delta above the current first symbol and becomes
			// index 0. List order always stays top-to-bottom.
			Vector3 lastSymbolPosition = firstSymbol.LocalPosition;
			lastSymbolPosition.y += this.SymbolPositionDelta;
			
			lastSymbol.LocalPosition = lastSymbolPosition;
			this.SlotReelStrategy.SlotSymbolStrategies.Remove(lastSymbol);
			this.SlotReelStrategy.SlotSymbolStrategies.Insert(0, lastSymbol);
		}

		public override void MakeFirstSlotSymbolLast()
		{
			ASlotSymbolStrategy lastSymbol = this.SlotReelStrategy.SlotSymbolStrategies.Last();
			ASlotSymbolStrategy firstSymbol = this.SlotReelStrategy.SlotSymbolStrategies[0];
			
			Vector3 firstSymbolPosition = lastSymbol.LocalPosition;
			firstSymbolPosition.y -= this.SymbolPositionDelta;
			
			firstSymbol.LocalPosition = firstSymbolPosition;
			this.SlotReelStrategy.SlotSymbolStrategies.Remove(firstSymbol);
			this.SlotReelStrategy.SlotSymbolStrategies.Add(firstSymbol);
		}

		public override void SetFirstSlotSymbol(int symbolIndex = -1, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true)
		{
			this.SetSlotSymbol(0, symbolIndex, reelIndex, rowIndex, showOverlays);
		}
		
		public override void SetLastSlotSymbol(int symbolIndex = -1, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true)
		{
			int symbolSlotIndex = this.SlotReelStrategy.SlotSymbolStrategies.Count - 1;
			
			this.SetSlotSymbol(symbolSlotIndex, symbolIndex, reelIndex, rowIndex, showOverlays);
		}
			
		public override void SetSlotSymbol(int index, int symbolIndex = -1, int reelIndex = -1, int rowIndex = -1, bool showOverlays = true)
		{
			if (index < 0 || index >= this.SlotReelStrategy.SlotSymbolStrategies.Count)
			{
				return;
			}

			ASlotSymbolStrategy slotSymbolStrategy = this.SlotReelStrategy.SlotSymbolStrategies[index];

			if (symbolIndex != -1)
			{
				slotSymbolStrategy.DisplaySymbol(symbolIndex, reelIndex, rowIndex, showOverlays);
			}
			else
			{
				// A -1 symbol index draws the next strip symbol. The strip index then steps
				// backwards and wraps from 0 to the end. This matches symbols entering from the
				// top while the reel moves down.
				int symbol = this.ReelStrip[this.ReelStripIndex];
				slotSymbolStrategy.DisplaySymbol(symbol, reelIndex, rowIndex, showOverlays);
				
				// Now move the index position to the previous symbol in the reel strip:
				this.ReelStripIndex --;
				
				if (this.ReelStripIndex < 0)
				{
					this.ReelStripIndex = this.ReelStrip.Count - 1;
				}
			}
		}

		public override void PositionForIntro()
		{
			Vector3 symbolLocalPosition;

			for (int i = 0; i < this.SlotReelStrategy.SlotSymbolStrategies.Count; i++)
			{
				symbolLocalPosition = this.SlotReelStrategy.SlotSymbolStrategies[i].LocalPosition;

				symbolLocalPosition.y = this.initialStartYPositions[i] + this.introPositonDelta;

				this.SlotReelStrategy.SlotSymbolStrategies[i].LocalPosition = symbolLocalPosition;
			}
		}

		public override IEnumerator PlayIntro()
		{
			// Start any substrategies first:
			if (this.SubStrategies != null)
			{
				foreach (AReelSpinSubStrategy substrategy in this.SubStrategies)
				{
					StartCoroutine(substrategy.PlayIntro(this));
				}
			}

			float currentTime = 0;

			while (currentTime < this.ConfigurationData.IntroTime)
			{
				easeSlotSymbols(currentTime, this.introStartYPositions, -(this.SymbolPositionDelta * this.SlotReelStrategy.SlotSymbolStrategies.Count), 
				                this.ConfigurationData.IntroTime, GoEaseLinear.EaseNone);

				float timeDelta = Time.deltaTime > (1f / 60f) ? (1f / 60f) : Time.deltaTime;
				currentTime += timeDelta;
				yield return null;
			}

			easeSlotSymbols(this.ConfigurationData.IntroTime, this.introStartYPositions, -(this.SymbolPositionDelta * this.SlotReelStrategy.SlotSymbolStrategies.Count), 
			                this.ConfigurationData.IntroTime, GoEaseLinear.EaseNone);
			yield return null;
		}
		
		public override void SetReelStrip(List<int> reelStrip)
		{
			this.ReelStrip = reelStrip;
			this.ResetReelStripIndex();
		}
		
		public override IEnumerator Nudge()
		{
			int reelIndex = this.SlotReelStrategy.ReelIndex;
			
			NudgeModelStrategy nudgeModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<NudgeModelStrategy>(string.Empty,
				string.Empty, true);
			
			if ( (nudgeModel == null) || (nudgeModel.PossibleNudge == null) || 
			     (nudgeModel.PossibleNudge.Length <= reelIndex) || 
			     (nudgeModel.PossibleNudge[reelIndex].Length == 0) )
			{
				yield break;
			}
		
			int nudgeAmount = nudgeModel.PossibleNudge[reelIndex][0];
			int nudgeRemaining = 0;
			float duration = 0f;
			int symbolIndex = -1;
			int paddingIndex = -1;
			
			if (nudgeAmount > 0)
			{
				SoundEventData eventData = new SoundEventData();
				
				if (this.ConfigurationData.NudgeDownSoundName != string.Empty)
				{
					eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
					eventData.SoundName = this.ConfigurationData.NudgeDownSoundName;
					eventData.Volume = this.ConfigurationData.NudgeSoundVolume;
					eventData.Replace = false;
					
					GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
				}
				
				nudgeRemaining = nudgeAmount;
				// Each single-symbol step gets an equal share of NudgeTime. Example: NudgeTime 0.6
				// with a nudge of 3 gives 0.2 s per step.
				duration = this.ConfigurationData.NudgeTime / nudgeRemaining;
				
				symbolIndex = -1;
				
				while (nudgeRemaining > 0)
				{
					// Reads the before padding entry just outside the part that was removed at
					// spin start. RemoveAt then takes the last entry when the list is not
					// empty.
					paddingIndex = this.reelPaddingBeforeList.Count - ReelSpinConfiguration.SpinResultPaddingBeforeCount - 1;
					symbolIndex = paddingIndex >= 0 ? this.reelPaddingBeforeList[paddingIndex] : -1;
					
					MakeLastSlotSymbolFirst();
					
					SetFirstSlotSymbol(symbolIndex, -1, -1, false);
					
					yield return StartCoroutine(DoNudge(1, duration, spinningStartYPositions));
					
					--nudgeRemaining;
					
					if (reelPaddingBeforeList.Count > 0)
					{
						reelPaddingBeforeList.RemoveAt(reelPaddingBeforeList.Count - 1);
					}
				}
			}
			else if (nudgeAmount < 0)
			{
				SoundEventData eventData = new SoundEventData();
				
				if (this.ConfigurationData.NudgeUpSoundName != string.Empty)
				{
					eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
					eventData.SoundName = ConfigurationData.NudgeUpSoundName;
					eventData.Volume = ConfigurationData.NudgeSoundVolume;
					eventData.Replace = false;
					
					GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
				}

				nudgeRemaining = -nudgeAmount;
				duration = this.ConfigurationData.NudgeTime / nudgeRemaining;
				
				while (nudgeRemaining > 0)
				{
					// An up nudge moves the symbols first, then wraps the top symbol to the
					// bottom. This is the reverse order of a down nudge.
					yield return StartCoroutine(DoNudge(-1, duration, initialStartYPositions));
					
					MakeFirstSlotSymbolLast();

					paddingIndex = ReelSpinConfiguration.SpinResultPaddingAfterCount;
					symbolIndex = paddingIndex < this.reelPaddingAfterList.Count ? this.reelPaddingAfterList[paddingIndex] : -1;
					
					SetLastSlotSymbol(symbolIndex, -1, -1, false);

					// Shifts the result window down one row: the top result row becomes before
					// padding, and the next after padding entry, or -1 if there is none, joins at
					// the bottom.
					this.reelPaddingBeforeList.Add(this.reelBySymbolIndexList[0]);
					this.reelBySymbolIndexList.RemoveAt(0);

					if (this.reelPaddingAfterList.Count > 0)
					{
						this.reelBySymbolIndexList.Add(this.reelPaddingAfterList[0]);
						this.reelPaddingAfterList.RemoveAt(0);
					}
					else
					{
						this.reelBySymbolIndexList.Add(-1);
					}
					
					--nudgeRemaining;
				}
			}
		}

		public override IEnumerator DoNudge(int nudgeAmount, float duration, List<float> startYPositions)
		{
			if (nudgeAmount != 0)
			{
				float currentTime = 0f;
				
				while (currentTime < duration)
				{
					easeSlotSymbols(currentTime, startYPositions, -(this.SymbolPositionDelta * nudgeAmount), 
					                duration, GoEaseLinear.EaseNone);
					
					float timeDelta = Time.deltaTime > (1f / 60f) ? (1f / 60f) : Time.deltaTime;

					currentTime += timeDelta;
					yield return null;
				}
				
				easeSlotSymbols(duration, startYPositions, -(this.SymbolPositionDelta * nudgeAmount), 
				                duration, GoEaseLinear.EaseNone);
			}
		}

		#endregion Public Methods
	}
}
