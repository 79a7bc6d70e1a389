/*
 * Shows the current win multiplier as text, either on a message bar or in a popup text mesh. Both
 * classes read WinMultiplier from the writable model. They treat 0 as 1 and write that back. Then
 * they put the number, in short formatting with 2 as the last argument, in place of the "<total>"
 * token in MessageText. The bar version always shows a message. The popup appears only for
 * multipliers above 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace GameEngine2.Strategies
{
	#region Strategy
	
	/// <summary>
	/// Base type whose ShowMessage does nothing. Subclasses supply the message text and the bar to
	/// show it on.
	/// </summary>
	public abstract class AWinMulitplierMessageBarStrategy : AViewStrategy
	{
		#region Construction
		
		protected AWinMulitplierMessageBarStrategy () {}
		
		#endregion
		#region Properties
		
		public virtual string MessageText { get; set; }
		public virtual AMessageBarStrategy MessageBar { get; set; }
		
		#endregion
		#region API
		
		public virtual void ShowMessage() {}
		
		#endregion
	}

	public class WinMultiplierMessageBarStrategy : AWinMulitplierMessageBarStrategy
	{
		#region Construction

		public WinMultiplierMessageBarStrategy() : base() { }
		
		#endregion
		#region API
		
		#endregion
		#region Data

		protected AMessageBarStrategy messageBar;
		/// <summary>
		/// Starts empty, so if no text is assigned, an empty message is shown.
		/// </summary>
		protected string messageText = string.Empty;
		#endregion
		#region Properties
		
		public override string MessageText							{ get { return messageText; }	set { messageText = value; } }
		public override AMessageBarStrategy MessageBar				{ get { return messageBar; }	set { messageBar = value; } }

		#endregion
		#region IMessageStrategy

		public override void ShowMessage()
		{
            if (MessageBar == null)
            {
                Trace.TraceError("[ShowMessage] MessageBar has no reference.");
                return;
            }

			// Writing 1 back means every view that reads WinMultiplier later gets the same value.
			int winMultiplier = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement("WinMultiplier", 0);
			if ( winMultiplier == 0 )
			{
				winMultiplier++;
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("WinMultiplier", winMultiplier);
			}
			// Every "<total>" in MessageText is replaced; text without the token is shown
			// unchanged.
			string message = MessageText.Replace("<total>",NumberFormatter.FormatNumber(winMultiplier, NumberFormatter.FORMATTING.SHORT, 2));
			MessageBar.ShowMessageText(message);
        }
		#endregion
	}

	public class WinMultiplierPopupMessageStrategy : MessageStrategy
	{
		public WinMultiplierPopupMessageStrategy()
			: base()
		{}

		public override IEnumerator ShowMessage()
		{
			if(TextMesh == null)
			{
				Trace.TraceError("[ShowMessage] Text Mesh has no valid reference.");
			    yield break;
			}

			int winMultiplier = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement("WinMultiplier", 0);
			if ( winMultiplier == 0 )
			{
				winMultiplier++;
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement("WinMultiplier", winMultiplier);
			}
			// Since 0 has just become 1, this returns for any multiplier of 1 or less, and the
			// popup is neither filled nor shown.
			if (winMultiplier <= 1)
			{
				yield break;
			}
			string message = MessageText.Replace("<total>", NumberFormatter.FormatNumber(winMultiplier, NumberFormatter.FORMATTING.SHORT, 2));
			// The text is set before the object is made active, so the popup appears with its new
			// message already in place.
			tk2dTextMeshUtils.SetText(TextMesh, message);
			TextMesh.gameObject.SetActive(true);
			yield return null;
		}

	}
	#endregion
}
