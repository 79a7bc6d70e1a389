/*
 * Displays a configurable string on a game object's text component and supports both tk2dTextMesh
 * and TextMeshPro. Init finds whichever of these components exist on TextDisplayObject or its
 * children and pushes the stored string to each one. SetTextDisplayString rebuilds that string
 * from space-split parameters and writes it. Show turns the components' game objects on or off
 * from a "true" or other first parameter. TextDisplayObject must be assigned before Init, because
 * the component lookup reads it, and the later calls act only on the components Init found.
 */
using System.Collections;
using System.Diagnostics;

using UnityEngine;

namespace GameEngine2.Strategies
{
	public abstract class ADynamicTextStrategy : AViewStrategy
	{
		public abstract IEnumerator Init();
		public abstract IEnumerator SetTextDisplayString (string[] stringParams);
		public abstract IEnumerator Show(string[] stringParams);

		#region Properties
		
		public virtual GameObject TextDisplayObject { get; set; }
		
		#endregion
	}
	
	public class DynamicTextStrategy : ADynamicTextStrategy
	{
		// Dynamic Text will generally be used for Generic Text display
		protected GameObject textDisplayObject;
		/// <summary>
		/// Starts empty, so Init writes an empty string if no text has been set yet, and Show
		/// writes this value again when enabling.
		/// </summary>
		protected string textDisplayString = string.Empty;
		protected tk2dTextMesh textMesh;
		protected TMPro.TextMeshPro textMeshPro;

		public DynamicTextStrategy ()
		{
		}

		#region Properties
		
		public override GameObject TextDisplayObject
		{
		    get { return textDisplayObject; }
		    set { textDisplayObject = value; }
		}
		
		protected virtual string TextDisplayString
		{
		    get { return textDisplayString; }
		    set { textDisplayString = value; }
		}
		
		protected virtual tk2dTextMesh TextMesh
		{
		    get { return textMesh; }
		    set { textMesh = value; }
		}

		protected virtual TMPro.TextMeshPro TextMeshPro
		{
		    get { return textMeshPro; }
		    set { textMeshPro = value; }
		}
		
		#endregion

		#region Private Methods

		protected virtual void DoInit()
		{
			InitializeTextObject();
		}
		
		/// <summary>
		/// Either or both component types may be present, and each one found gets the same string;
		/// when neither is found, only a warning is logged.
		/// </summary>
		protected virtual void InitializeTextObject()
		{
			// Attempt to resolve the tk2dTextMesh component from this game object.
			GetTextMeshFromComponent();
			GetTextMeshProFromComponent();

			if (TextMesh == null && TextMeshPro == null)
			{
				Trace.TraceWarning("DynamicTextStrategy.Init: Invalid TextMesh configuration for gameObject: " + gameObject.name);
			}
			
			if (TextMesh != null)
			{
				tk2dTextMeshUtils.SetText(TextMesh, TextDisplayString);
			}

			if (TextMeshPro != null)
			{
				TextMeshPro.SetText(TextDisplayString);
			}
		}
		
		#endregion

		#region IEnumerator Methods

		/// <summary>
		/// Does all its work synchronously, then yields once so a caller running it as a coroutine
		/// resumes on the next frame.
		/// </summary>
		public override IEnumerator Init ()
		{
			DoInit();
			
			yield return null;
		}
		
		/// <summary>
		/// Prefers a component on the object itself and falls back to the first one in its
		/// children; TextDisplayObject must already be assigned.
		/// </summary>
		protected virtual void GetTextMeshFromComponent()
		{
			TextMesh = TextDisplayObject.GetComponent<tk2dTextMesh>();
			if (TextMesh == null)
			{
				TextMesh = TextDisplayObject.GetComponentInChildren<tk2dTextMesh>();
			}

		}

		/// <summary>
		/// Same lookup order as the tk2d search: the object itself first, then its children.
		/// </summary>
		protected virtual void GetTextMeshProFromComponent()
		{
			TextMeshPro = TextDisplayObject.GetComponent<TMPro.TextMeshPro>();
			if (TextMeshPro == null)
			{
				TextMeshPro = TextDisplayObject.GetComponentInChildren<TMPro.TextMeshPro>();
			}

		}

		
		/// <summary>
		/// Leaves the previous string untouched when no text component was resolved or no
		/// parameters were given.
		/// </summary>
		protected virtual void DoSetTextDisplayString (string[] stringParams)
		{
			if (TextMesh == null && TextMeshPro == null)
			{
				Trace.TraceWarning("GameModelTextStrategy.DoSetTextString: Invalid TextMesh configuration for gameObject: " + gameObject.name);
				return;
			}
			
			if (stringParams == null || stringParams.Length <= 0)
			{
				Trace.TraceWarning("GameModelTextStrategy.DoSetTextString: Invalid string parameters received: " + gameObject.name);
				return;
			}
			
			// Construct the string from the parameters (any parameters separated by a space in the xml will be separate array values and must be combined into one string
			TextDisplayString = string.Empty;
			// Rejoins tokens with single spaces, so {"Big", "Win"} gives "Big Win". A space is
			// added only after a token that is not the last and only once the built string is
			// non-empty, so {"", "A"} gives "A" with no leading space.
			for (int i = 0; i < stringParams.Length; i++)
			{
				var currParam = stringParams[i];
				TextDisplayString += currParam;
				if (TextDisplayString.Length != 0 && i != stringParams.Length - 1)
				{
					TextDisplayString += " ";
				}
			}
			
			if (TextMesh != null)
			{
				tk2dTextMeshUtils.SetText(TextMesh, TextDisplayString);
			}

			if (TextMeshPro != null)
			{
				TextMeshPro.SetText(TextDisplayString);
			}
		}
		
		public override IEnumerator SetTextDisplayString (string[] stringParams)
		{
			DoSetTextDisplayString(stringParams);
			
			yield return null;
		}

		/// <summary>
		/// Only a first parameter equal to "true", ignoring case, shows the text; a null or empty
		/// parameter array, or any other value, hides it.
		/// </summary>
		public override IEnumerator Show (string[] stringParams)
		{
			if (TextMesh == null && TextMeshPro == null)
			{
				Trace.TraceWarning("GameModelTextStrategy.Show: Invalid TextMesh configuration for gameObject: " + gameObject.name);
				yield return null;
			}
			
			bool enable = false;
			if (stringParams != null && stringParams.Length > 0)
			{
				enable = stringParams[0].ToLower() == "true";
			}
			
			if (TextMesh != null)
			{
				if (enable)
				{
					// In case the text display string has not been updated, we need to construct it from the local variable
					tk2dTextMeshUtils.SetText(TextMesh, TextDisplayString);
				}
				
				// Toggles the game object that holds the component, which may be a child of
				// TextDisplayObject rather than the object itself.
				TextMesh.gameObject.SetActive(enable);
			}

			if (TextMeshPro != null)
			{
				if (enable)
				{
					// In case the text display string has not been updated, we need to construct it from the local variable
					TextMeshPro.SetText(TextDisplayString);
				}
				
				TextMeshPro.gameObject.SetActive(enable);
			}
			
			yield return null;
		}
		
		#endregion

	}
}
