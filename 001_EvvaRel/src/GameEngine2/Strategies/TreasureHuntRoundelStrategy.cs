using System;
using UnityEngine;
using System.Collections;

namespace GameEngine2.Strategies
{	
	//////////////////////////////////////////////////////////////////////////////
	///	CLASS: TreasureHuntRoundelStrategy
	//////////////////////////////////////////////////////////////////////////////
	public class TreasureHuntRoundelStrategy : AViewStrategy
	{		
		protected GameObject		roundelObject;
		
		//This game object prefab that will fly from the reel to the roundel (based on reel the symbols fell on)
		protected GameObject		symbolFlyEffectPrefab;		
		
		// This game object prefab that will show the burst when the symbol land into the roundel.
		protected GameObject		burstEffectPrefab;
		
		//our string / int based tracker of the last timer update.  we don't want to call it in update everytime, so we only do it when it changes
		protected int				lastTimerIntervalsRemaining;
		
		//reference to the bonus count text
		protected tk2dTextMesh		timerText;
		
		//Save off our current quest if we are updating time remaining, or when the facts change to the model
		protected TreasureHunt		currentQuest;
		
		protected AttachToAnchorStrategy attachToAnchor;
		
		protected bool roundelLocked = false;

		protected string bundleName = "main";
		
		#region Initialization
		
		//strategy interface
		protected ReelSetStrategy	reelSetStrategy;
		
		//strategy interface
		protected ATreasureHuntAdapterStrategy	treasureHuntAdapter;
		
		// Publically Exposed Properties:
		public string BundleName
		{
			get{ return this.bundleName; }
			set { this.bundleName = value; }
		}
		
		public virtual string RoundelAssetPath { get; set; }

		public AttachToAnchorStrategy AttachToAnchor
		{
			get { return attachToAnchor; }
			set { attachToAnchor = value; }
		}
		
		public AttachToAnchorStrategy SecondaryAttachToAnchor{ get; set; }
		
		public void Lock()
		{
			roundelLocked = true;
		}
		
		public void Unlock()
		{
			roundelLocked = false;
		}

		protected void HandleAccumulatorPressed(BaseButton button)
		{
			// While locked, taps on the roundel are ignored and no info dialog opens.
			if (!roundelLocked)
			{
				TreasureHuntAdapter.ShowInfoDialog ();
			}
		}
		
		/// <summary>
		/// Init this instance.
		/// </summary>
		public IEnumerator Init()
		{
			currentQuest = TreasureHuntAdapter.CurrentTreasureHunt();
			// Without an active treasure hunt nothing is built, and no prefabs are loaded.
			if (currentQuest == null || !TreasureHuntAdapter.CurrentTreasureHuntActive())
			{
				System.Diagnostics.Trace.TraceWarning("[TreasureHuntRoundelStrategy] Init: No Treasure Hunt Quest Avaliable.");
				yield break;
			}
			
			yield return StartCoroutine(BuildAndAnchorTreasureHuntRoundel());
			
			System.Diagnostics.Trace.TraceInformation("[TreasureHuntRoundelStrategy] Init: preparing assets...");
			
			// This waits a frame at a time until the quest's UI config arrives, with no timeout.
			while(currentQuest.UIConfig == null)
			{
				yield return null;
			}

			// The effect prefabs are loaded only once and kept across later Init calls.
			if (symbolFlyEffectPrefab == null)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "InsertSymbol/symbolEffect",
				delegate(GameObject prefab)
				{
					this.symbolFlyEffectPrefab = prefab;
				},false,false,false,true);
			}
			
			if (burstEffectPrefab == null)
			{
				yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "InsertSymbol/symbolburstEffect",
				delegate(GameObject prefab)
				{
					this.burstEffectPrefab = prefab;
				},false,false,false,true);
			}


			AddSymbolToReels();
			InitWithQuest();
		}
		
		protected IEnumerator BuildAndAnchorTreasureHuntRoundel()
		{
			// When a regular quest is active and a secondary anchor is set, the roundel uses that
			// anchor, which permanently replaces the primary one.
			if ((MetaControllers.GetInstance().QuestController.IsCurrentQuestActive() == true) && (SecondaryAttachToAnchor != null))
			{
				AttachToAnchor = SecondaryAttachToAnchor;
			}


			yield return GameObjectUtilities.BuildAndAnchorGameObject(	this.BundleName, 
			                                                          this.RoundelAssetPath, 
			                                                          delegate(GameObject prefab) 
			                                                          {
				if (prefab != null)
				{
					this.roundelObject = prefab;
					ScalingButton button = prefab.GetComponent<ScalingButton>();
					if (button != null)
					{
						button.ButtonPressedEvent += HandleAccumulatorPressed;
					}

					GameObject roundelChild = GameObjectUtils.GetChild(prefab, "Roundel");
					if (roundelChild != null)
					{
						CustomUIObjectController childController = roundelChild.GetComponent<CustomUIObjectController>();
						childController.SetupController( MetaControllers.GetInstance().TreasureHuntController.treasureHunt.UIConfig.TreasureRoundel, "main");
					}
				}
			}, 	
			                                                          (NinePointAnchor.Location)Enum.Parse(typeof(NinePointAnchor.Location),this.AttachToAnchor.AnchorLocation), 
			                                                          new Vector3(this.AttachToAnchor.Offset.x, this.AttachToAnchor.Offset.y, -150), 
			                                                          GameObjectUtilities.LAYER.GUI);
		}
		
		/// <summary>
		/// When the quest is set into the system, our init method is called to set everything up, now that we have our current quest
		/// </summary>
		protected void InitWithQuest()
		{
			SetupRoundelWithUIConfig(currentQuest.UIConfig);
		}
		
		
		/// <summary>
		/// Setup the roundel via custom UI with a given Quest Roundel UI config
		/// </summary>
		/// <param name="config">Config.</param>
		protected void SetupRoundelWithUIConfig(TreasureHuntUIConfig config)
		{					
			// The config argument is not used; the roundel art is always taken from the treasure
			// hunt controller's config.
			GameObject roundelChild = GameObjectUtils.GetChild(roundelObject, "Roundel");
			if (roundelChild != null)
			{
				CustomUIObjectController childController = roundelChild.GetComponent<CustomUIObjectController>();
				childController.SetupController( MetaControllers.GetInstance().TreasureHuntController.treasureHunt.UIConfig.TreasureRoundel, "main");
			}
		}

		/// <summary>
		/// Bounces the roundel. Used after symbol interaction
		/// The output os a smooth "push" down and back up
		/// </summary>
		/// <param name="totalTime">Total time.</param>
		protected IEnumerator BounceRoundel(float totalTime)
		{
			// The bounce splits totalTime evenly: half shrinking to 94% and half scaling back to
			// full size.
			GoTween shrink = roundelObject.transform.scaleTo(totalTime / 2, new Vector3(0.94f, 0.94f, 0.94f), false);
			shrink.easeType = GoEaseType.BackInOut;
			
			shrink.play();
			yield return StartCoroutine(shrink.waitForCompletion());
			
			GoTween back = roundelObject.transform.scaleTo(totalTime / 2, Vector3.one, false);
			back.easeType = GoEaseType.BackOut;
			
			back.play();
			yield return StartCoroutine(back.waitForCompletion());
		}

		public ReelSetStrategy ReelSetStrategy
		{
			set
			{
				this.reelSetStrategy = value;			
			}
			get
			{
				return this.reelSetStrategy;
			}
		}

		public ATreasureHuntAdapterStrategy TreasureHuntAdapter
		{
			set
			{
				this.treasureHuntAdapter = value;			
			}
			get
			{
				return this.treasureHuntAdapter;
			}
		}
		#endregion

		#region Symbol QuestMarker Handling
		//////////////////////////////////////////////////////////////////////////////
		/// Handling the quest symbols for the Quest Marker
		//////////////////////////////////////////////////////////////////////////////
		public void AddSymbolToReels()
		{
		}

		#endregion Symbol QuestMarker Handling

	}
}
