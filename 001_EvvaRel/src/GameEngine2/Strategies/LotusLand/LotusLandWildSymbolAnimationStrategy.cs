/*
 * Gives the Lotus Land wild symbol its highlight look. Init starts a one-time load of nine
 * textures for this instance and makes sure SymbolNames exists. ShowHighlight reacts only when the
 * current symbol matches the first configured name. It resolves the outcome name through the
 * optional provider, swaps the idle child for the highlight child, and retextures the highlight by
 * outcome. SetUpWildTextures reads the outcome name from the shared symbolSpinOutcomeName field,
 * so ShowHighlight must set that field before calling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies.LotusLand
{
	/// <summary>
	/// Lotus land aninmations strategy
	/// </summary>
	internal class LotusLandWildSymbolAnimationStrategy : SubObjectActivatorStrategy
	{
		#region private members
		/// <summary>
		/// When no provider is assigned, the outcome name stays equal to SymbolNames[0], and
		/// SetUpWildTextures then takes its default 1x branch unless that name is itself one of the
		/// JEWEL2 to JEWEL5 cases.
		/// </summary>
		protected IGetSymbolSpinOutcome	symbolSpinOutcomeProvider = null;

		/// <summary>
		/// These constants turn a reel and row index into a shader light position. For example,
		/// reel 2 and row 1 give x = 250 + 2 * 330 = 910 and y = 1250 - 1 * 330 = 920.
		/// </summary>
		const float	SYMBOL_HEIGHT = 330f;	// Vertical distance between symbol positions on reel
		const float	SYMBOL_WIDTH  = 330f;	// Horizontal distance between adjacent reels
		const float BASE_WILD_LIGHT_POS_X = 250f;
		const float BASE_WILD_LIGHT_POS_Y = 1250f;

		/// <summary>
		/// Each texture field stays null until its bundle callback in LoadWildTextures runs.
		/// </summary>
		private Texture wildMultiplier2xTexture = null;
		private Texture wildMultiplier3xTexture = null;
		private Texture wildMultiplier4xTexture = null;
		private Texture wildMultiplier5xTexture = null;
		private Texture wild1xColorTexture = null;
		private Texture wild2xColorTexture = null;
		private Texture wild3xColorTexture = null;
		private Texture wild4xColorTexture = null;
		private Texture wild5xColorTexture = null;
		/// <summary>
		/// Set before the load coroutine starts, so further Init calls on the same instance never
		/// start a second load.
		/// </summary>
		private bool wildTexturesInitialized = false;
		
		/// <summary>
		/// Written by ShowHighlight and read by SetUpWildTextures, which selects the textures from
		/// it.
		/// </summary>
		private string symbolSpinOutcomeName 	= String.Empty;

		/// <summary>
		/// Default Contructor
		/// </summary>
		public LotusLandWildSymbolAnimationStrategy() : base()
		{
		}

		/// <summary>
		/// Triggered when game starts up.
		/// </summary>
		/// <param name='slotSymbol'>
		/// Provides information about the slot symbol the strategy is attached to.
		/// </param>				
		public override void Init(ASlotSymbolStrategy slotSymbol)
		{
			if (!wildTexturesInitialized)
			{
				wildTexturesInitialized = true;
				StartCoroutine( LoadWildTextures() );
			}
			
			// ShowHighlight reads SymbolNames[0], so at least one name has to be added to this
			// list before any highlight is shown.
			if (SymbolNames == null)
			{
				SymbolNames = new List<string>();
			}
		}
		#endregion
		
		/// <summary>
		/// The loads run one after another: each yield waits for the previous request. The four gem
		/// images fill the 2x to 5x multiplier fields, and the five jpg images fill the 1x to 5x
		/// colour fields, in that order.
		/// </summary>
		private IEnumerator LoadWildTextures()
		{
			string bundleName = "_games/lotusland";
			
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/LL_gem2x.png", 
				delegate(Texture texture)
			    {
					wildMultiplier2xTexture = texture;
				}
			);
			
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/LL_gem3x.png", 
				delegate(Texture texture)
			    {
					wildMultiplier3xTexture = texture;
				}
			);

			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/LL_gem4x.png", 
				delegate(Texture texture)
			    {
					wildMultiplier4xTexture = texture;
				}
			);

			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/LL_gem5x.png", 
				delegate(Texture texture)
			    {
					wildMultiplier5xTexture = texture;
				}
			);

			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_001.jpg", 
				delegate(Texture texture)
			    {
					wild1xColorTexture = texture;
				}
			);
			
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_002.jpg", 
				delegate(Texture texture)
			    {
					wild2xColorTexture = texture;
				}
			);
			
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_003.jpg", 
				delegate(Texture texture)
			    {
					wild3xColorTexture = texture;
				}
			);			
			
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_004.jpg", 
				delegate(Texture texture)
			    {
					wild4xColorTexture = texture;
				}
			);		
			
			yield return AssetBundleManager.GetAssetFromBundle<Texture>(bundleName, "Prefabs/Slots/Reels/WildSymbol/JewelFX/Materials/Textures/3D_WinJew01_en_005.jpg", 
				delegate(Texture texture)
			    {
					wild5xColorTexture = texture;
				}
			);
		}
		
		/// <summary>
		/// Expects a "highlight" child holding "3D_WinJewel01_en_01" and "quad_Multiplier". The
		/// caller passes the row index as yValue.
		/// </summary>
		private void SetUpWildTextures(GameObject symbolObject, int reelIndex, int yValue)
        {
            Transform highlightAsset = symbolObject.transform.Find("highlight");

            Transform highlightTransform = highlightAsset.Find("3D_WinJewel01_en_01");
            Transform multiplierTransform = highlightAsset.Find("quad_Multiplier");

            // For example, "JEWEL3" gets the 3x colour texture and the 3x multiplier texture, and
            // the multiplier quad is shown.
            switch (symbolSpinOutcomeName)
			{
			case "JEWEL2":
	            highlightTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wild2xColorTexture);
	            multiplierTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildMultiplier2xTexture);	            
	            multiplierTransform.gameObject.SetActive(true);
				break;
			case "JEWEL3":
	            highlightTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wild3xColorTexture);
	            multiplierTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildMultiplier3xTexture);	            
	            multiplierTransform.gameObject.SetActive(true);
				break;
			case "JEWEL4":
	            highlightTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wild4xColorTexture);
	            multiplierTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildMultiplier4xTexture);
	            multiplierTransform.gameObject.SetActive(true);
				break;
			case "JEWEL5":
	            highlightTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wild5xColorTexture);
	            multiplierTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wildMultiplier5xTexture);
	            multiplierTransform.gameObject.SetActive(true);
				break;
			// Covers "JEWEL" and every other name not listed above. These get the 1x colour and
			// have no multiplier quad.
			default:
	            highlightTransform.gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", wild1xColorTexture);
	            multiplierTransform.gameObject.SetActive(false);
				break;
			}
            
            Vector4 lightPos = new Vector4(); 
            // x grows by one symbol width per reel. y shrinks by one symbol height per row, so
            // lower rows get smaller y values.
            lightPos.x = BASE_WILD_LIGHT_POS_X + (reelIndex * SYMBOL_WIDTH); //Center position of the reel
            lightPos.y = BASE_WILD_LIGHT_POS_Y - (yValue * SYMBOL_HEIGHT);
            highlightTransform.gameObject.GetComponent<Renderer>().material.SetVector("_LightPos", lightPos);
        }

		/// <summary>
		/// ShowHighlight reads this property on every call, so it can be assigned at any time
		/// before highlights start.
		/// </summary>
		public IGetSymbolSpinOutcome SymbolSpinOutcomeProvider
		{
			get { return symbolSpinOutcomeProvider; }
			set { symbolSpinOutcomeProvider = value; }
		}

		/// <summary>
		/// Show/hide highlight animation.
		/// </summary>
		/// <returns>
		/// HighLight Duration
		/// </returns>
		/// <param name='slotSymbol'>
		/// Slot symbol strategy.
		/// </param>
		public override IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
		{
			// Indexes the dictionary directly, so the current symbol name must be a key in it.
			GameObject symbol = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];

			// Only the first configured name gets the highlight. For any other symbol this
			// coroutine just waits out HighlightDuration.
			if (SymbolNames[0] == slotSymbol.CurrentSymbolName)
			{
				symbolSpinOutcomeName = SymbolNames[0];
				
				if (SymbolSpinOutcomeProvider != null)
		    	{
		    		// Maps the base name plus the reel and row to the outcome name that drives the
		    		// texture choice in SetUpWildTextures.
		    		symbolSpinOutcomeName = SymbolSpinOutcomeProvider.GetSymbolSpinOutcome(SymbolNames[0], slotSymbol.ReelIndex, slotSymbol.RowIndex);
		    	}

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
		
				// Both children are needed. If either is missing, nothing changes visually, but
				// the wait below still runs.
				if (highlightObject != null && idleObject != null)
				{   
					SetUpWildTextures(symbol, slotSymbol.ReelIndex, slotSymbol.RowIndex);
                    
					highlightObject.SetActive(true);
					idleObject.SetActive(false);
					
					// The flag is set after dispatching, so later highlights skip the sound until
					// the flag is cleared again.
					if ((HighlightSoundName != String.Empty) && (!this.playingHighlightSound))
					{
						SoundEventData highlightData = new SoundEventData();
                        highlightData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                        highlightData.SoundName = this.HighlightSoundName;
                        	
                        GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, highlightData);

		        	    this.playingHighlightSound = true;
					}
				}
			}

			// Runs on every path, so callers yielding on this coroutine always wait the same
			// duration.
			yield return new WaitForSeconds(HighlightDuration);
		}
	}
}
