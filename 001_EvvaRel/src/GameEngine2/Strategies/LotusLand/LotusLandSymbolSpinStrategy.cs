using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies.LotusLand
{
	/// <summary>
	/// Symbol spin strategy that stops spin at no-wild symbol and drop them to 
	/// final outcome during the stop.
	/// No reliance on the reel strips in bundle.
	/// </summary>
	class LotusLandSymbolSpinStrategy : SymbolSpinStrategy
	{
		/// <summary>
		/// Set before the load starts so later Init calls on this instance do not start a second
		/// load while the first is still running.
		/// </summary>
		private bool wildTexturesInitialized = false;
		private Texture wildTexture1x0x;
		private Texture wildTexture2x3x;
		private Texture wildTexture2x4x;
		private Texture wildTexture2x5x;
		
		private bool playingFreeSpins = false;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public LotusLandSymbolSpinStrategy() : base()
		{
		}

		#region ISymbolSpinStrategy implementation

		/// <summary>
		/// Initializes the supplied slot symbol.
		/// Loads the wild textures from bundle if not already loaded.
		/// </summary>
		/// <param name='slotSymbol'>
		/// Slot symbol to initialize.
		/// </param>
		public override void Init(ASlotSymbolStrategy slotSymbol)
		{	
			// Init runs once per symbol, but the wild textures only need loading once per strategy
			// instance.
			if (!wildTexturesInitialized)
			{
				wildTexturesInitialized = true;
				StartCoroutine(LoadWildTextures());
			}
		}
		
		/// <summary>
		/// Loads the wild textures.
		/// </summary>
		/// <returns>
		/// The wild textures.
		/// </returns>
		private IEnumerator LoadWildTextures()
		{
			// The four loads run one after another, so a texture field stays null until its own
			// load and every load before it has finished.
			string bundleName = "_games/lotusland";
			
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Textures/WildSymbol/1x0x.png", 
				delegate(Texture texture)
			    {
					wildTexture1x0x = texture;
				}
			);
			
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Textures/WildSymbol/2x3x.png", 
				delegate(Texture texture)
			    {
					wildTexture2x3x = texture;
				}
			);

			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Textures/WildSymbol/2x4x.png", 
				delegate(Texture texture)
			    {
					wildTexture2x4x = texture;
				}
			);

			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Textures/WildSymbol/2x5x.png", 
				delegate(Texture texture)
			    {
					wildTexture2x5x = texture;
				}
			);
		}

		
		/// <summary>
		/// Delayeds the set texture1x0x.
		/// </summary>
		/// <returns>
		/// The set texture1x0x.
		/// </returns>
		/// <param name='slotSymbol'>
		/// Slot symbol.
		/// </param>
		private IEnumerator DelayedSetTexture1x0x(ASlotSymbolStrategy slotSymbol)
		{
			// The transforms are looked up before the wait, so the hierarchy present at call time
			// is the one that receives the texture.
			Transform wildTransform = slotSymbol.SlotSymbolObject.transform.Find("JEWEL");
			Transform idleTransform = wildTransform.Find("idle");
		    Transform shapeTransform = idleTransform.Find("Shape");
		    
			// Polls once per frame until the load coroutine has set the 1x0x texture.
			while (wildTexture1x0x == null)
			{
				yield return null;
			}
				
			shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildTexture1x0x);
		    
		    // The strip names are added only after the texture is applied, so the strip art and
		    // the strip names change together.
		    this.StripSymbolNames.Add("JEWEL0");
		    this.StripSymbolNames.Add("JEWEL");
		}
		
		/// <summary>
		/// Snaps to a symbol with the specified name.
		/// </summary>
		/// <param name='symbol'>
		/// Symbol.
		/// </param>
		/// <param name='symbolName'>
		/// Symbol name.
		/// </param>
		public void SnapToSymbol(GameObject symbol, string symbolName)
		{
			Transform wildTransform = null;

			if (wildTransform != null)
			{
				SnapToSymbol(wildTransform, symbolName);
			}
		}
		
		/// <summary>
		/// Sets the playing free spins.
		/// </summary>
		/// <param name='parameters'>
		/// Parameters.
		/// </param>
		public void SetPlayingFreeSpins(string[] parameters)
		{
    		if (parameters.Length > 0)
    		{
    		    playingFreeSpins = (parameters[0] == "true");
    		}
		}
		
		/// <summary>
		/// Shows the symbol overlay.
		/// </summary>
		/// <param name='slotSymbol'>
		/// Slot symbol.
		/// </param>
        public override void ShowSymbolOverlay(ASlotSymbolStrategy slotSymbol)
        {
			// Only the plain JEWEL symbol gets wild art. Every other outcome leaves the overlay
			// untouched.
			string spinOutcome = slotSymbol.CurrentSymbolName;

		    if (spinOutcome != "JEWEL")
		    {
				return;
			}
			
			Transform wildTransform = slotSymbol.SlotSymbolObject.transform.Find("JEWEL");
			Transform idleTransform = wildTransform.Find("idle");
		    Transform shapeTransform = idleTransform.Find("Shape");
		    
		    int reelIndex = (slotSymbol.GetParentStrategy as ASlotReelStrategy).ReelIndex;
		    
		    // A fresh list on every call, so strip names from an earlier symbol or mode never
		    // build up.
		    StripSymbolNames = new List<string>();
		    
		    // In free spins, reels 1 to 3 show the 3x, 4x and 5x art in that order. Any other reel
		    // index gets the same 1x0x art used outside free spins.
		    if (playingFreeSpins) 
		    {
				// The free spins outcome name is used for snapping whichever reel the symbol is
				// on.
				spinOutcome = "JEWEL2";
		    	
		    	switch(reelIndex)
		    	{
		    	case 1:
	    			shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildTexture2x3x);
				    this.StripSymbolNames.Add("JEWEL3");
				    this.StripSymbolNames.Add("JEWEL2");
			    	break;
			    case 2:
	    			shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildTexture2x4x);
				    this.StripSymbolNames.Add("JEWEL4");
				    this.StripSymbolNames.Add("JEWEL2");
			    	break;
			    case 3:
	    			shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildTexture2x5x);
				    this.StripSymbolNames.Add("JEWEL5");
				    this.StripSymbolNames.Add("JEWEL2");
			    	break;
			    default:
	    			shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildTexture1x0x);
				    this.StripSymbolNames.Add("JEWEL0");
				    this.StripSymbolNames.Add("JEWEL");
			    	break;
			    }
		    }
		    else if (wildTexture1x0x != null)
    		{
    			shapeTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildTexture1x0x);
			    this.StripSymbolNames.Add("JEWEL0");
			    this.StripSymbolNames.Add("JEWEL");
    		}
    		else
    		{
    			StartCoroutine( DelayedSetTexture1x0x(slotSymbol));
    		}
		    
		    if (shapeTransform != null)
		    {
		        // A reel or row index of -1 marks a symbol outside the reel grid, which has no
		        // spin outcome and just snaps.
		        if (slotSymbol.ReelIndex == -1 || slotSymbol.RowIndex == -1) //Check for the symbol on the logo or in the FreeSpins popup
		        {
		            SnapToSymbol(shapeTransform, spinOutcome);
		        }
		        else
		        {
		            string symbolName = "JEWEL";
        		
        		    if (SymbolSpinOutcomeProvider != null)
		            {
		                // With no provider set, the symbol name stays JEWEL and the symbol snaps
		                // instead of spinning.
		                symbolName = SymbolSpinOutcomeProvider.GetSymbolSpinOutcome("JEWEL", slotSymbol.ReelIndex, slotSymbol.RowIndex);
		            }
		                	               
                	// Only an outcome that differs from JEWEL is worth animating. Otherwise the
                	// symbol snaps straight to its final art.
                	if (symbolName != "JEWEL")
                	{
    		            StartCoroutine( SpinSymbolToOutcome(shapeTransform, symbolName));
                	}
                	else
                	{
		                SnapToSymbol(shapeTransform, spinOutcome);
                	}
                }
		    }		    
		}
	}
	#endregion
}
