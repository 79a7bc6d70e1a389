/*
 * Keeps a tk2d text mesh showing the live progressive value. DoInit finds the mesh on the display
 * object or its children and writes the initial TextDisplayString. It then starts a coroutine
 * that, when the progressive controller exists and reports the progressive as active on this game,
 * rewrites the text every frame with the comma-formatted value.
 */
using System.Collections;
using UnityEngine;

using DorveRo.MyVegas.Mobile.Meta.Progressive;

namespace GameEngine2.Strategies
{
	public class ProgressiveTextStrategy : DynamicTextStrategy
	{
		#region internal

		/// <summary>
		/// Does this views init Method
		/// </summary>
		protected override void DoInit()
		{
			// do the default
			InitializeTextObject();
			StartCoroutine (UpdateProgressiveDisplay ());
		}

		protected override void InitializeTextObject()
		{
			// Do some default initialization.
			TextMesh = TextDisplayObject.GetComponent<tk2dTextMesh>();
			if (TextMesh == null)
			{
				TextMesh = TextDisplayObject.GetComponentInChildren<tk2dTextMesh>();
			}

			if (TextMesh == null)
			{
				System.Diagnostics.Trace.TraceWarning("DynamicTextStrategy.Init: Invalid TextMesh configuration for gameObject: " + gameObject.name);
			}



			tk2dTextMeshUtils.SetText(TextMesh, TextDisplayString);
		}

		public IEnumerator UpdateProgressiveDisplay()
		{
			ProgressiveController progressiveController = SlotsMetaControllers.GetInstance().SlotsProgressiveController;
			if (progressiveController != null)
			{
				// This is checked once, when the coroutine starts; if the progressive is not
				// active then, the text is never updated later.
				if (progressiveController.getProgressiveActiveOnGame())
				{
					// The loop never exits by itself and runs until the coroutine is stopped or
					// its GameObject is deactivated or destroyed.
					while (true)
					{
						string progVal = NumberFormatter.FormatNumber(progressiveController.getProgressiveValue(string.Empty), NumberFormatter.FORMATTING.COMMAS_ONLY, 2);
						tk2dTextMeshUtils.SetText(TextMesh, progVal);
						yield return null;
					}
				}
			}
		}

		#endregion
	}
}
