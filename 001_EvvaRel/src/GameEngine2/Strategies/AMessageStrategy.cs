/*
 * Declares the abstract contract for a message view strategy: coroutine steps to initialise, show
 * and hide a message, plus settable object, text and text-mesh properties.
 */
using System.Collections;

using UnityEngine;

namespace GameEngine2.Strategies
{
	public abstract class AMessageStrategy : AViewStrategy
	{
		public abstract IEnumerator Init();
		public abstract IEnumerator ShowMessage();
		public abstract IEnumerator HideMessage();
		public abstract void SetTextMesh();

		#region Properties
		
		public virtual GameObject MessageObject { get; set; }
		
		public virtual string MessageText { get; set; }
		
		public virtual tk2dTextMesh TextMesh { get; set; }

		public virtual TMPro.TextMeshPro TextMeshPro { get; set; }

		
		#endregion
		
	}
}
