/*
 * A pick symbol for a progressive pick game that shows which jackpot level a pick revealed.
 * SetValue stores the first pick value's Alternate string as WinningLevel and writes it to
 * WinTextMesh. Each reveal coroutine runs the base reveal first, then shows the diamond for that
 * level, and selected picks also show the glow. Init and Reset hide both controllers. Reset also
 * clears the level, so reveals after a Reset use an empty level until SetValue runs again.
 */
using System.Collections;
using EvvaRel.Audio;
using System.Collections.Generic;
using GameEngine2;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class ProgressivePickGamePickSymbol : AProgressivePickGamePickSymbol
	{
		public ProgressivePickGamePickSymbol() : base()
		{}
		
		public override APPGPickSymbolDiamondController DiamondController { get; set; }
		public override APPGPickSymbolGlowController GlowController { get; set; }
		
		protected string WinningLevel { get; set; }
		
		public string SFXLevel1 { get; set; }
		public string SFXLevel2 { get; set; }
		public string SFXLevel3 { get; set; }
		public string SFXLevel4 { get; set; }
		
		public override void Init ()
		{
			base.Init ();
			
			if (DiamondController != null)
			{
				DiamondController.ShowAll(false);
			}
			if (GlowController != null)
			{
				GlowController.Show(false);
			}
		}
		
		public override void SetValue (PickValue[] pickValues)
		{            
            if (pickValues != null && pickValues.Length > 0)
            {
                // Only the first value counts; null or empty input leaves the level empty.
                WinningLevel = pickValues[0].Alternate;
				string displayText = pickValues[0].Alternate;
				if (WinTextMesh != null)
				{
					tk2dTextMeshUtils.SetText(WinTextMesh, displayText);
				}
            }
            else
            {
                WinningLevel = string.Empty;
            }
		}
		
		public override void Reset ()
		{
			base.Reset ();
			this.WinningLevel = string.Empty;
			if (DiamondController != null)
			{
				DiamondController.ShowAll(false);
			}
			if (GlowController != null)
			{
				GlowController.Show(false);
			}
		}	
		public override IEnumerator RevealSelected ()
		{
			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			// Any level other than "L1", "L2" or "L3", including an empty one, falls back to
			// SFXLevel4.
			eventData.SoundName = SFXLevel4;
			
			if (WinningLevel == "L1")
			{
				eventData.SoundName = SFXLevel1;
			}
			else if (WinningLevel == "L2")
			{
				eventData.SoundName = SFXLevel2;
			}
			else if (WinningLevel == "L3")
			{
				eventData.SoundName = SFXLevel3;
			}

			// The sound name is chosen before the base reveal but played only after it finishes.
			yield return StartCoroutine (base.RevealSelected());

			// The sound plays only when the current stage lists this name. Its entry needs at
			// least three strings, and the second and third are joined into one argument.
			if (GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey(eventData.SoundName))
			{
				List<string> soundDescription = GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList[eventData.SoundName];
				SoundManager.GetInstance().PlaySoundEffect(soundDescription[0], soundDescription[1]+soundDescription[2], 1.0f, 0,false,true,null , null);
			}
			if (DiamondController != null)
			{
				DiamondController.ShowLevel(WinningLevel, true);
			}
			if (GlowController != null)
			{
				GlowController.ShowLevel(WinningLevel, true);
			}
			yield return null;
		}
		
		/// <summary>
		/// Recovery reveals restore the same diamond and glow state without playing the level
		/// sound.
		/// </summary>
		public override IEnumerator RecoveryRevealSelected ()
		{	
			yield return StartCoroutine (base.RecoveryRevealSelected());
			if (DiamondController != null)
			{
				DiamondController.ShowLevel(WinningLevel, true);
			}
			if (GlowController != null)
			{
				GlowController.ShowLevel(WinningLevel, true);
			}
			yield return null;
		}
		
		/// <summary>
		/// Unselected picks show only their diamond; the glow stays off.
		/// </summary>
		public override IEnumerator RevealNotSelected ()
		{
			yield return StartCoroutine (base.RevealNotSelected());
			if (DiamondController != null)
			{
				DiamondController.ShowLevel(WinningLevel, true);
			}
			yield return null;
		}
		
		public override IEnumerator RecoveryRevealNotSelected ()
		{	
			yield return StartCoroutine (base.RecoveryRevealNotSelected());
			if (DiamondController != null)
			{
				DiamondController.ShowLevel(WinningLevel, true);
			}
			yield return null;
		}
	}
}
