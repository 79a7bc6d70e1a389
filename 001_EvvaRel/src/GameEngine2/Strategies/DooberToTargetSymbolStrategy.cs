/*
 * Sends a named child object ("doober") from each landed symbol that matches SymbolNameToDoober
 * toward a target's world position, then hides it and resets it. Play walks every reel in ReelSet
 * and every symbol in each reel. For each match it picks the target, activates the child, waits
 * StartDelay, starts a positionTo tween and records the child. After the loop, one wait of
 * Duration covers the tween started last. Every recorded child is then deactivated and returned to
 * local position zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	public class DooberToTargetSymbolStrategy : AViewStrategy
	{
		public AReelSetStrategy ReelSet { get; set; }
		public string SymbolNameToDoober  { get; set; }	

		public GameObject targetObj;
		public AGameObjectGettor objGettor;
		
		protected string dooberName = "Doober";
		protected float delay = 0.0f;

		/// <summary>
		/// Refilled on each Play call. It holds the children whose tweens were started so they can
		/// be hidden and reset at the end.
		/// </summary>
		protected List<GameObject> dooberingObjects = new List<GameObject>();
		
		public DooberToTargetSymbolStrategy ()
		{
		}

		public string DooberChildName
		{
			get { return dooberName;}
			set { dooberName = value;}
		}

		public GameObject TargetObj
		{
			get { return targetObj;}
			set { targetObj = value;}
		}

		public AGameObjectGettor ObjectGettorStrategy
		{
			get { return objGettor;}
			set { objGettor = value;}
		}


		public float Duration { get; set; }
		
		public float StartDelay
		{
			get { return delay;}
			set { delay = value;}
		}
		
		public IEnumerator Play()
		{
			this.dooberingObjects.Clear();
			foreach(ASlotReelStrategy reel in ReelSet.SlotReelStrategies)
			{
				foreach(ASlotSymbolStrategy symbol in reel.SlotSymbolStrategies)
				{
					// Symbols whose RowIndex is negative are skipped, as are symbols showing a
					// different name.
					if (symbol.RowIndex > -1 && symbol.CurrentSymbolName == SymbolNameToDoober)
					{
						GameObject target = this.targetObj;
						if (this.objGettor != null)
						{
							// When a gettor is set, it is asked again for each match and overrides
							// targetObj, so different doobers can get different targets.
							target = this.objGettor.GetGameObject();
						}
						
						if (target == null)
						{
							System.Diagnostics.Trace.TraceError("Null Target");
							continue;
						}
						
						// The child is looked up by DooberChildName under the SymbolDictionary
						// entry keyed by SymbolNameToDoober, not under the symbol's current
						// object.
						Transform dooberTrans = symbol.SymbolDictionary[this.SymbolNameToDoober].transform.Find(this.dooberName);
						if (dooberTrans != null)
						{
							dooberTrans.gameObject.SetActive(true);
		                    // The delay runs once per match, so starts are staggered. With
		                    // StartDelay 0.5, three matches start at 0.5, 1.0 and 1.5 seconds.
		                    yield return new WaitForSeconds(this.StartDelay);
		                    dooberTrans.positionTo(this.Duration, target.transform.position, false);
							dooberingObjects.Add(dooberTrans.gameObject);
						} else {
							System.Diagnostics.Trace.TraceError("Symbol [" + symbol.CurrentSymbolName + "] does not containg a doober object.");
						}
					}
				}
			}
			
			if (this.dooberingObjects.Count > 0)
			{
				// Waiting Duration after the tween started last lets that tween finish. Tweens
				// that started earlier have had at least that long too.
				yield return new WaitForSeconds(this.Duration);
				this.dooberingObjects.ForEach(delegate(GameObject go) {
					go.SetActive(false);
					go.transform.localPosition = Vector3.zero;
				});
			}
		}
	}
}
