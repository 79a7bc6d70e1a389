/*
 * Flies a quest "doober" sprite from a spawn point to a meter destination, then plays a burst
 * effect there. ExecuteDoober spawns the prefab, sets its symbol to match the current quest
 * milestone, records the sprite objects and callback in fields, and starts MoveToPosition. That
 * coroutine moves the doober along a randomised cubic Bezier path, pulses its scale, calls the
 * callback on arrival, shows the burst for 3 seconds and then destroys both objects. The sprite
 * and callback fields are overwritten by each ExecuteDoober call, so a flight still running reads
 * the most recent values.
 */
using System;
using UnityEngine;
using System.Collections;

namespace GameEngine2.Strategies
{	
	//////////////////////////////////////////////////////////////////////////////
	///	CLASS: QuestDooberStrategy
	//////////////////////////////////////////////////////////////////////////////
	public class QuestDooberStrategy : AQuestDooberStrategy
	{
		#region Parameters

		protected tk2dAnimatedSprite dooberAnimatedSprite;
		protected GameObject dooberAnimatedSpriteObj;
		protected AnimationCompleteCallback animationCompleteCallback;
		protected QuestAdapterStrategy	questAdapter;
		/// <summary>
		/// Flight time in seconds; elapsedTime / Duration is the curve parameter.
		/// </summary>
		protected float					duration = 0.4f;			//how long it will take for the doober to reach its destination
		protected float 				startDelay = 0.25f;
		#endregion

		// Use this for initialization
		public QuestDooberStrategy():base()
		{			
		}
		///////////////////////////////////////////////////////////////////////////
		//
		///////////////////////////////////////////////////////////////////////////
		protected IEnumerator MoveToPosition(GameObject dooberObject, Vector3 destination, GameObject meterBurstPrefab)
		{
		    // The start position and scale come from this strategy's own transform, not from the
		    // doober's transform.
		    float 		elapsedTime = 0;
		    Vector3 	startingPos = transform.position;
			Vector3 	startingScale = transform.localScale;
			Vector3		controlScale = transform.localScale * 1.5f;

			// Keeps the doober at its own depth, so only x and y change along the path.
			destination = new Vector3(destination.x, destination.y, dooberObject.transform.position.z);

			bool animationPlayed = false;

			// An integer in -300 to 299. Its sign decides whether both control points bend upward
			// or downward; 0 counts as downward.
			float randomRange = UnityEngine.Random.Range(-300, 300);
			bool up = false;
			if (randomRange > 0)
				up = true;

			// Randomize Bezier Points a bit
			Vector3 bezierPtOne = Vector3.Lerp(startingPos, destination, UnityEngine.Random.Range(200, 400) / 1000F);
			bezierPtOne.y += randomRange;

			// The second control point lies 60% to just under 85% along, offset up to 300 on the
			// same side as the first, which keeps the arc to one side.
			Vector3 bezierPtTwo = Vector3.Lerp(startingPos, destination, UnityEngine.Random.Range(600, 850) / 1000F);
			bezierPtTwo.y += up ? UnityEngine.Random.Range(0, 300) : UnityEngine.Random.Range(-300, 0);
			
			if (dooberAnimatedSpriteObj != null)
			{
				dooberAnimatedSpriteObj.SetActive(true);
			}
			
			if (dooberAnimatedSprite != null)
			{
				dooberAnimatedSprite.Play();
				animationPlayed = true;
				// Waits one frame after starting the sprite animation.
				yield return new WaitForSeconds(0);
			}

			yield return new WaitForSeconds(StartDelay);

			bool complete = false;
			while (!complete)
			{
				if (dooberAnimatedSprite == null || animationPlayed)
				{
					// The scale curve starts and ends at the starting scale with its control point
					// at 1.5×, so the doober swells mid-flight and shrinks back.
					dooberObject.transform.position = BezierCurve.Bezier3(startingPos, bezierPtOne, bezierPtTwo, destination, elapsedTime / Duration);
					dooberObject.transform.localScale = BezierCurve.Bezier2(startingScale, controlScale, startingScale, (elapsedTime / Duration));

					// Once the ratio reaches 1, position and scale are snapped to the exact
					// endpoints. For example, with Duration 0.4 at about 60 fps, this happens
					// after roughly 24 frames.
					if (elapsedTime / Duration >= 1)
					{
						complete = true;
						dooberObject.transform.position = destination;
						dooberObject.transform.localScale = startingScale;
					}

					elapsedTime += Time.deltaTime;
					yield return null;
				}
			}

			// Called after the doober has arrived and before the burst is created.
			animationCompleteCallback();

			//use the game object util to set this to the right layer and everything
			GameObject meterBurstEffect = GameObjectUtilities.InstantiateGameObjectFromPrefab(meterBurstPrefab, null, dooberObject.transform.position, GameObjectUtilities.LAYER.GUI);

			if (dooberAnimatedSpriteObj != null)
			{
				dooberAnimatedSpriteObj.SetActive(false);
			}
			
			// Scaling to zero hides the doober while the burst plays; both are destroyed after the
			// 3-second wait.
			dooberObject.transform.localScale = new Vector3(0,0,0);
			yield return new WaitForSeconds(3);
		    Destroy(meterBurstEffect);
			Destroy(dooberObject);
		}

		/// <summary>
	    /// Starts the transition coroutine
	    /// </summary>
	    public override IEnumerator ExecuteDoober(Vector3 position, Vector3 destination, GameObject dooberPrefab, GameObject meterBurstPrefab, AnimationCompleteCallback animationCompleteCallback)
	    {
			// Create the Doober
			GameObject dooberObject = GameObjectUtilities.InstantiateGameObjectFromPrefab(dooberPrefab, null, position, GameObjectUtilities.LAYER.OVERLAY);
			// Moves the doober 20 units along its local negative z axis after spawning.
			dooberObject.transform.Translate(new Vector3(0, 0, -20));

			//keep this for later
			this.animationCompleteCallback = animationCompleteCallback;

			// The symbol is set up only if this child path exists; otherwise the prefab's own look
			// is kept.
			Transform symbolObj = dooberObject.transform.FindChild("IconSprite/symbol");

			if (symbolObj != null)
			{
				// Any failure in the quest lookups is only logged, and the doober still flies.
				try
				{
					CustomUIObjectController symbolObjCntr = symbolObj.gameObject.GetComponent<CustomUIObjectController>();
					Quest currentQuest = QuestAdapter.CurrentQuest();
					QuestMilestoneConfig[] configs = currentQuest.UIConfig.MilestoneConfig;

					CustomUIBase baseMPF = null;
					float milestoneProgress = currentQuest.QuestProgress.CurrentMilestoneProgress();
					int completedMilestones = currentQuest.QuestProgress.CompletedMilestones;
					// Show completed milestone, unless you have no completed milestones, then show the first milestone
					if (milestoneProgress > .01f) // There is some progress
					{
						// Worked example with 3 milestone configs: 1 completed with progress 0.5
						// gives index 1; 3 completed with progress 0.5 gives index 2; 1 completed
						// with no progress gives index 0.
						if (configs.Length == completedMilestones)
							baseMPF = configs[configs.Length - 1].MPFSymbol;
						else
							baseMPF = currentQuest.UIConfig.MilestoneConfig[currentQuest.QuestProgress.CompletedMilestones].MPFSymbol;
					}
					else
						baseMPF = currentQuest.UIConfig.MilestoneConfig[Math.Max(currentQuest.QuestProgress.CompletedMilestones - 1, 0)].MPFSymbol;

					symbolObjCntr.SetupController(baseMPF, "main");
				}
				catch(Exception e) 
				{
					System.Diagnostics.Trace.TraceError("Something has gone wrong in attmpting to execute Doobers (Quest Symbols) - " + e.Message);
				}
			}

			//depending on whether this is an animated sprite or not, use what is or no
			dooberAnimatedSprite = dooberObject.GetComponentInChildren<tk2dAnimatedSprite>();

			// A plain sprite is used as the toggled object when there is no animated sprite.
			tk2dSprite dooberSprite = dooberObject.GetComponentInChildren<tk2dSprite>();
			if(dooberAnimatedSprite != null)
			{
				dooberAnimatedSpriteObj = dooberAnimatedSprite.gameObject;
			}
			else if(dooberSprite != null)
			{
				dooberAnimatedSpriteObj = dooberSprite.gameObject;
			}

			// Must come before StartCoroutine, because MoveToPosition reads transform.position as
			// soon as it starts, which happens inside that call.
			this.transform.position = position + Vector3.right;

			StartCoroutine(MoveToPosition(dooberObject,destination, meterBurstPrefab));
			// Returns after one frame without waiting for the flight; completion is reported only
			// through the callback.
			yield return null;

	    }

		public override QuestAdapterStrategy QuestAdapter
		{
			get
			{ 
				return questAdapter; 
			}
			set 
			{ 
				questAdapter = value; 
			}
		}

		public override float Duration
		{
			get
			{ 
				return duration; 
			}
			set 
			{ 
				duration = value; 
			}
		}

		public override float StartDelay
		{
			get
			{ 
				return startDelay; 
			}
			set 
			{ 
				startDelay = value; 
			}
		}
	}
}
