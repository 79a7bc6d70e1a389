/*
 * Swaps a symbol's idle child for its highlight child during a highlight, optionally turning on a
 * camera object and playing a named sound through the game manager's event system. A symbol
 * matches by the SymbolNames list, by a leading AllSymbolsName entry or by the single SymbolName.
 * The playingHighlightSound flag is shared by every slot this instance serves, so the sound starts
 * once and is stopped by the first HideHighlight that follows. Setting IgnoreHideHighlight,
 * directly or through SetIgnoreHideHighlight, leaves the highlight, camera and sound running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GameEngine2;

namespace GameEngine2.Strategies
{
	class SubObjectActivatorStrategy : ASlotSymbolSubStrategy
	{
		/// <summary>
		/// True between the play and stop sound events; it keeps repeated ShowHighlight calls from
		/// replaying the sound.
		/// </summary>
		protected bool playingHighlightSound = false;
		protected GameObject cameraObject = null;

		protected bool ignoreHideHighlight = false;

		public SubObjectActivatorStrategy() : base()
		{
		}

		public override void Init(ASlotSymbolStrategy slotSymbol)
		{
			//Ensure the camera is off by default.
			if (cameraObject != null)
			{
				cameraObject.SetActive(false);
			}

			// ShowHighlight reads SymbolNames, so the list must exist or that read throws.
			if(SymbolNames == null){
				SymbolNames = new List<string>();
			}
		}

		protected string idleObjectName = "idle";                                                    //GameObject which is a child of the symbol gameobject to deactivate during the highlight
		protected string highlightObjectName = "highlight";		                                        //GameObject which is a child of the symbol gameobject to activate during the highlight
		protected float highlightDuration = 1;                                                         //Duration of the highlight.

		public string IdleObjectName
		{
			get { return idleObjectName; }
			set { idleObjectName = value; }
		}
		public string HighlightObjectName
		{
			get { return highlightObjectName; }
			set { highlightObjectName = value; }
		}
		public float HighlightDuration
		{
			get { return highlightDuration; }
			set { highlightDuration = value; }
		}
		public GameObject CameraObject
		{
			get { return cameraObject; }
			set { cameraObject = value; }
		}

		protected string symbolName = string.Empty;
		protected string highlightSoundName = string.Empty;

		public string SymbolName
		{
			get { return symbolName; }
			set { symbolName = value; }
		}

		public string HighlightSoundName
		{
			get { return highlightSoundName; }
			set { highlightSoundName = value; }
		}
		public bool IgnoreHideHighlight
		{
			get { return ignoreHideHighlight; }
			set { ignoreHideHighlight = value; }
		}
		
		private bool MatchesSymbol(ASlotSymbolStrategy slotSymbol)
		{
			// Only the first list entry is checked for AllSymbolsName. For example, a list of "A"
			// followed by AllSymbolsName matches only "A" through the list.
			return SymbolNames.Contains(slotSymbol.CurrentSymbolName) || (SymbolNames.Count > 0 && SymbolNames[0] == AllSymbolsName) || SymbolName == slotSymbol.CurrentSymbolName;
		}

		public override IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
		{
			// The dictionary lookup runs before the match check, so the current symbol name must
			// have an entry even for symbols that do not match, or the indexer throws.
			GameObject symbol = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];
			if (MatchesSymbol(slotSymbol))
			{
				if (symbol.activeInHierarchy)
				{
					Transform highlightTransform = symbol.transform.Find(HighlightObjectName);
					GameObject highlightObject = null;
					if (highlightTransform != null)
					{
						highlightObject = highlightTransform.gameObject;
					}
					
					Transform idleTransform = symbol.transform.Find(IdleObjectName);
					GameObject idleObject = null;
					if (idleTransform != null)
					{
						idleObject = idleTransform.gameObject;
					}
					
					// The swap, camera and sound happen only when both children exist, so a symbol
					// missing either one is left untouched.
					if ((highlightObject != null) && (idleObject != null))
					{
						highlightObject.SetActive(true);
						idleObject.SetActive(false);

						//Set the camera object to true
						if (cameraObject != null)
						{
							cameraObject.SetActive(true);
						}

						if (HighlightSoundName != string.Empty && !playingHighlightSound)
						{
							SoundEventData eventData = new SoundEventData();
							eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
							eventData.SoundName = HighlightSoundName;
							GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, eventData);
							playingHighlightSound = true;
						}
					}
				}
			}
			
			// The wait runs whether or not anything was highlighted, so every call lasts
			// HighlightDuration seconds.
			yield return new WaitForSeconds(HighlightDuration);
		}
		
		public override IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
		{
			// Returns before any work, so the children, camera and sound flag all stay as
			// ShowHighlight left them.
			if(ignoreHideHighlight)
				yield break;

			GameObject symbol = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];
			if (MatchesSymbol(slotSymbol))
			{
				if (symbol.activeInHierarchy)
				{
					Transform highlightTransform = symbol.transform.Find(HighlightObjectName);
					GameObject highlightObject = null;
					if (highlightTransform != null)
					{
						highlightObject = highlightTransform.gameObject;
					}
					
					Transform idleTransform = symbol.transform.Find(IdleObjectName);
					GameObject idleObject = null;
					if (idleTransform != null)
					{
						idleObject = idleTransform.gameObject;
					}
					
					// Unlike ShowHighlight, each child and the camera are restored independently,
					// so a symbol with only one of the children is still reset.
					if (highlightObject != null)
					{
						highlightObject.SetActive(false);
					}

					if (idleObject != null)
					{
						idleObject.SetActive(true);
					}

					if (cameraObject != null)
					{
						cameraObject.SetActive(false);
					}
				}
			}

			// The stop event is sent whether or not this slot matched, as long as the sound is
			// flagged as playing.
			if (HighlightSoundName != string.Empty && playingHighlightSound)
			{
				SoundEventData eventData = new SoundEventData();
				eventData.Handler = SoundEventData.SoundEventHandler.StopSoundEffect;
				eventData.SoundName = HighlightSoundName;
				GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.SOUND_EVENT, eventData);
				playingHighlightSound = false;
			}

			yield return null;
		}

		public void SetIgnoreHideHighlight(string[] parameters)
		{
			if(parameters.Length > 0){
				// The compare is exact and case-sensitive: "true" sets the flag, any other first
				// value clears it, and an empty array leaves it unchanged.
				ignoreHideHighlight = parameters[0] == "true";
			}
		}

	}
}
