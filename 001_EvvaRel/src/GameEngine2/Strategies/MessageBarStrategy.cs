/*
 * Drives a game's message bar: an abstract contract plus a default implementation that writes text
 * into tk2d text meshes on three objects, which are the main bar, a line for payline, scatter or
 * ways wins, and a total-win line. Templates carrying tokens such as <total>, <line>, <pay> and
 * <win> are filled by plain string replacement with short-formatted numbers. Text written to the
 * main bar first clears the two win lines, and each win message first blanks the main bar, so one
 * group shows at a time. A coroutine cycles marketing messages on a timer, guarded by a shared
 * flag so the start methods launch at most one copy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public abstract class AMessageBarStrategy : AViewStrategy
	{
		public abstract void ShowMessageText(string messageText);
		public abstract void ShowMessage(string[] parameters);
		public abstract void HideMessage();
		public abstract void ShowGoodLuckMessage();
		public abstract void ShowPromptMessage();
		public abstract void ShowTotalWinMessage(long totalPayout);
		public abstract void ShowPaylineWinMessage(long totalPayout, string lineIndex, long linePayout);
		public abstract void HidePaylineWinMessage();
		public abstract void ShowScatterPayWinMessage(long totalPayout, long winAmount);
		public abstract void ShowWaysWinMessage(long totalPayout, long winAmount);

		public virtual GameObject MessageBarObject { get; set; }
		public virtual GameObject PaylineWinTextObject { get; set;}
		public virtual GameObject TotalWinTextObject { get; set;}
		public virtual string GoodLuckText { get; set; }
		public virtual string PromptText { get; set; }
		public virtual string TotalWinText { get; set; }
		public virtual string PaylineWinText { get; set; }
		public virtual string ScatterWinText { get; set; }
		public virtual string WaysWinText { get; set; }
		public virtual List<string> MarketingMessagesText { get; set; }
		public virtual float MarketingMessageDuration { get; set; }

		public abstract void ForceStartCyclingMarketingMessages();
		public abstract void StartCyclingMarketingMessages();
		public abstract void StopCyclingMarketingMessages();
	}

	public class MessageBarStrategy : AMessageBarStrategy
	{
		/// <summary>
		/// Position in MarketingMessagesText of the next message to show; stopping does not reset
		/// it, so a later start resumes with the following message rather than the first.
		/// </summary>
		protected int currentMarketingMessageIndex;
		/// <summary>
		/// Set when the coroutine starts and cleared by StopCyclingMarketingMessages; both start
		/// methods return early while it is true, so a second coroutine is not stacked on the
		/// first.
		/// </summary>
		protected bool marketingMessagesCycling;
		protected GameObject messageBarObject;
		protected GameObject paylineWinTextObject;
		protected GameObject totalWinTextObject;
		/// <summary>
		/// Default templates; Replace matches tokens exactly and with case, so a template that
		/// spells a token differently shows it unreplaced.
		/// </summary>
		protected string goodLuckText = "Good Luck...";
		protected string promptText;
		protected string totalWinText = "Total Win: <total>";
		protected string paylineWinText = "Line <line> Pays: <pay>";
		protected string scatterWinText = "Scatter Win: <win>";
		protected string waysWinText = "Ways Win: <win>";
		protected List<string> marketingMessagesText = new List<string>();
		/// <summary>
		/// Seconds each marketing message stays on the bar before the next one replaces it.
		/// </summary>
		protected float marketingMessageDuration = 15f;

		public MessageBarStrategy ()
		{
		}

		/// <summary>
		/// Loops until stopped: it shows the current message, advances the index modulo the count,
		/// then waits. With three messages and index 2, it shows message 2, wraps the index to 0
		/// and waits MarketingMessageDuration seconds. The list must hold at least one message
		/// whenever a step runs, since the count serves both for indexing and as the modulus.
		/// </summary>
		protected IEnumerator CycleMarketingMessages()
		{
			while (true)
			{
				ShowMessageText(MarketingMessagesText[currentMarketingMessageIndex]);
				currentMarketingMessageIndex = (currentMarketingMessageIndex + 1) % MarketingMessagesText.Count;
				yield return new WaitForSeconds(MarketingMessageDuration);
			}
		}
		
		#region Public Properties

		public override GameObject MessageBarObject {
			get {
				return messageBarObject;
			}
			set {
				messageBarObject = value;
			}
		}

		public override GameObject PaylineWinTextObject {
			get {
				return paylineWinTextObject;
			}
			set {
				paylineWinTextObject = value;
			}
		}

		public override GameObject TotalWinTextObject {
			get {
				return totalWinTextObject;
			}
			set {
				totalWinTextObject = value;
			}
		}

		public override string GoodLuckText {
			get {
				return goodLuckText;
			}
			set {
				goodLuckText = value;
			}
		}

		public override string PromptText {
			get {
				return promptText;
			}
			set {
				promptText = value;
			}
		}

		public override string TotalWinText {
			get {
				return totalWinText;
			}
			set {
				totalWinText = value;
			}
		}

		public override string PaylineWinText {
			get {
				return paylineWinText;
			}
			set {
				paylineWinText = value;
			}
		}

		public override string ScatterWinText {
			get {
				return scatterWinText;
			}
			set {
				scatterWinText = value;
			}
		}
		public override string WaysWinText {
			get {
				return waysWinText;
			}
			set {
				waysWinText = value;
			}
		}		

		public override List<string> MarketingMessagesText {
			get {
				return marketingMessagesText;
			}
			set {
				marketingMessagesText = value;
			}
		}

		public override float MarketingMessageDuration {
			get {
				return marketingMessageDuration;
			}
			set {
				marketingMessageDuration = value;
			}
		}
		#endregion
		
		#region Message Bar display functions

		/// <summary>
		/// Fills the &lt;TotalPaylines&gt; token from the game configuration's payline count, using
		/// the text 100 when the manager, model, configuration or game data is missing, then clears
		/// both win lines before writing the main bar. Every main-bar method below goes through
		/// here, so each of them clears the win lines too.
		/// </summary>
		public override void ShowMessageText(string messageText)
		{
			if (messageText.Contains("<TotalPaylines>")) {
				string totalPaylinesString = "100";
				var model = (GE2GameManager.GetInstance () != null && GE2GameManager.GetInstance ().GameModel != null) ? GE2GameManager.GetInstance ().GameModel : null;
				if (model != null && model.GameConfiguration != null && model.GameConfiguration.GameData != null) {
					totalPaylinesString = string.Format("{0}", model.GameConfiguration.GameData.NumberOfPaylines);
				} else {
					System.Diagnostics.Trace.TraceWarning("Model was null, displaying the default <100>");
				}
				messageText = messageText.Replace ("<TotalPaylines>", totalPaylinesString);
			} 

			// Clearing here keeps a new main-bar message from showing next to a stale payline or
			// total.
			HidePaylineWinMessage();

			tk2dTextMesh textMesh = MessageBarObject.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(textMesh, messageText);
		}

		/// <summary>
		/// Joins the parameters with single spaces, so {"Big", "Win"} becomes "Big Win". An empty
		/// array or a lone empty string yields no text and leaves the bar as it was, unlike
		/// HideMessage, which blanks it.
		/// </summary>
		public override void ShowMessage(string[] parameters)
		{
			string messageText = string.Empty;
			for(int i = 0; i < parameters.Length; i++)
			{
				string param = parameters[i];
				
				// Add the parameter to the message text
				messageText += param;

				// Unless this is the last param, add a space
				if(i < parameters.Length - 1)
				{
					messageText += " ";
				}
			}

			if(messageText != string.Empty)
			{
				ShowMessageText(messageText);
			}
		}

		/// <summary>
		/// Hides the Message text.
		/// </summary>
		public override void HideMessage()
		{
			// Writing an empty string through ShowMessageText blanks the main bar and, as a side
			// effect, both win lines.
			ShowMessageText(string.Empty);
		}

		/// <summary>
		/// Shows the Good Luck message text.
		/// </summary>
		public override void ShowGoodLuckMessage()
		{
			ShowMessageText(GoodLuckText);
		}

		/// <summary>
		/// Shows the Prompt message text.
		/// </summary>
		public override void ShowPromptMessage()
		{
			ShowMessageText(PromptText);
		}

		/// <summary>
		/// Shows the total win message text.
		/// </summary>
		/// <param name="totalPayout">The total payout.</param>
		public override void ShowTotalWinMessage(long totalPayout)
		{
			// Shown on the main bar rather than the total-win object, so the payline and total
			// lines end up cleared.
			string messageText = TotalWinText.Replace("<total>", NumberFormatter.FormatNumber(totalPayout, NumberFormatter.FORMATTING.SHORT, 2));

			ShowMessageText(messageText);
		}

		/// <summary>
		/// Shows the payline win message for each winning payline.
		/// </summary>
		/// <param name="totalPayout">The total payout.</param>
		/// <param name="lineIndex">The line index.</param>
		/// <param name="linePayout">The line payout.</param>
		public override void ShowPaylineWinMessage(long totalPayout, string lineIndex, long linePayout)
		{
			// Hid the main message text - we'll let the payline and total text handle displaying the win information
			HideMessage();

			string messageText = PaylineWinText.Replace("<line>", lineIndex);
			messageText = messageText.Replace("<pay>", NumberFormatter.FormatNumber(linePayout, NumberFormatter.FORMATTING.SHORT, 2));

			tk2dTextMesh textMesh = PaylineWinTextObject.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(textMesh, messageText);

			// Same TotalWinText template as ShowTotalWinMessage, but written to its own object
			// instead of the main bar.
			messageText = TotalWinText.Replace("<total>", NumberFormatter.FormatNumber(totalPayout, NumberFormatter.FORMATTING.SHORT, 2));

			textMesh = TotalWinTextObject.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(textMesh, messageText);
		}

		/// <summary>
		/// Hideds the Payline and the TotalWin message text.
		/// </summary>
		public override void HidePaylineWinMessage()
		{
			// Each object is null-checked, so this can run before the win-line objects are
			// assigned; ShowMessageText calls it for every message.
			tk2dTextMesh textMesh = null;

			if(PaylineWinTextObject != null)
			{
				textMesh = PaylineWinTextObject.GetComponent<tk2dTextMesh>();
				tk2dTextMeshUtils.SetText(textMesh, string.Empty);
			}

			if(TotalWinTextObject != null)
			{
				textMesh = TotalWinTextObject.GetComponent<tk2dTextMesh>();
				tk2dTextMeshUtils.SetText(textMesh, string.Empty);
			}
		}

		/// <summary>
		/// Shows the scatter pay win message.
		/// </summary>
		/// <param name="totalPayout">The total payout.</param>
		/// <param name="winAmount">The Scatter pay win amount.</param>
		public override void ShowScatterPayWinMessage(long totalPayout, long winAmount)
		{
			// Hid the main message text - we'll let the payline and total text handle displaying the win information
			HideMessage();
			
			// Scatter wins reuse the payline object for their line, so this replaces any payline
			// text shown there.
			string messageText = ScatterWinText.Replace("<win>", NumberFormatter.FormatNumber(winAmount, NumberFormatter.FORMATTING.SHORT, 2));
			
			tk2dTextMesh textMesh = PaylineWinTextObject.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(textMesh, messageText);
			
			messageText = TotalWinText.Replace("<total>", NumberFormatter.FormatNumber(totalPayout, NumberFormatter.FORMATTING.SHORT, 2));
			
			textMesh = TotalWinTextObject.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(textMesh, messageText);
		}

		/// <summary>
		/// Shows the ways win message.
		/// </summary>
		/// <param name="totalPayout">The total payout.</param>
		/// <param name="winAmount">The Ways win amount.</param>
		public override void ShowWaysWinMessage(long totalPayout, long winAmount)
		{
			// Hid the main message text - we'll let the payline and total text handle displaying the win information
			HideMessage();
			
			// Same layout as the scatter message, filling the <win> token of WaysWinText.
			string messageText = WaysWinText.Replace("<win>", NumberFormatter.FormatNumber(winAmount, NumberFormatter.FORMATTING.SHORT, 2));
			
			tk2dTextMesh textMesh = PaylineWinTextObject.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(textMesh, messageText);
			
			messageText = TotalWinText.Replace("<total>", NumberFormatter.FormatNumber(totalPayout, NumberFormatter.FORMATTING.SHORT, 2));
			
			textMesh = TotalWinTextObject.GetComponent<tk2dTextMesh>();
			tk2dTextMeshUtils.SetText(textMesh, messageText);
		}

		#endregion


		#region Marketing Messages

		/// <summary>
		/// Checks only whether cycling is already on, not whether messages exist or a win is
		/// pending; the caller must make sure the list is not empty.
		/// </summary>
		public override void ForceStartCyclingMarketingMessages()
		{
			if(marketingMessagesCycling == true)
			{
				return;
			}

			marketingMessagesCycling = true;
			// Started by name so the matching StopCoroutine call by name can stop it; Unity's
			// string form only stops coroutines started with that same string.
			StartCoroutine("CycleMarketingMessages");
		}

		public override void StartCyclingMarketingMessages()
		{
			if(marketingMessagesCycling == true)
			{
				return;
			}

			// Cycling begins only with at least one message and a TotalPayout of zero or less in
			// the writable model, so marketing text does not cover a win. If either test fails the
			// flag stays false and a later call can try again.
			if(MarketingMessagesText.Count > 0 && GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0L) <= 0)
			{
				marketingMessagesCycling = true;
				StartCoroutine("CycleMarketingMessages");
			}
		}

		public override void StopCyclingMarketingMessages()
		{
			// When nothing is cycling this just clears the flag; the message index is kept.
			StopCoroutine("CycleMarketingMessages");
			marketingMessagesCycling = false;
		}

		#endregion

	}
}
