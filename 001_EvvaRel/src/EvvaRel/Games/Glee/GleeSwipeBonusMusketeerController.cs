/*
 * Manages the three musketeer targets. It shuffles them across three lanes, shows them dancing for
 * the current act and removes them when they are hit or cleared. A musketeer counts as standing
 * only while its animation state is DANCE, and every removal path checks that state before
 * lowering the remaining count. When the count reaches zero the game controller is told, so the
 * waves stop. After each removal the survivors slide into new lanes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace EvvaRel.Games.Glee {
    public class GleeSwipeBonusMusketeerController : MonoBehaviour 
	{
	
		/// <summary>
		/// Must hold at least three entries, because Start and the show and hide methods address
		/// indexes 0 to 2 directly.
		/// </summary>
		public List<Musketeer> musketeers = new List<Musketeer>();
		
		protected GleeSwipeBonusSubView subView;
		protected GleeSwipeBonusGameController gameController;
		protected int numMusketeersRemaining = 3;
		
		void Start() 
		{
			subView = GetComponent<GleeSwipeBonusSubView>();
			gameController = GetComponent<GleeSwipeBonusGameController>();
			
			List<float> xlanes = new List<float>();
			xlanes.Add(650);
			xlanes.Add(-650);
			xlanes.Add(0);
			
			// Deals each lane once: musketeers[2] gets a random one of the three, musketeers[1]
			// one of the remaining two, and musketeers[0] the last. For example, a random 0.4
			// first picks index 1, so musketeers[2] starts at -650.
			while(xlanes.Count >0)
			{
				int randInt = (int)(UnityEngine.Random.value*xlanes.Count);
				musketeers[xlanes.Count-1].SetXLane(xlanes[randInt]);
				xlanes.RemoveAt(randInt);
			}
			
			musketeers[0].gameObject.SetActive(false);
			musketeers[1].gameObject.SetActive(false);
			musketeers[2].gameObject.SetActive(false);
			
			musketeers[0].SetBonusSubview(subView);
			musketeers[1].SetBonusSubview(subView);
			musketeers[2].SetBonusSubview(subView);
			
		}
		
		public void HideMusketeers(bool hidden)
		{
			musketeers[0].gameObject.SetActive(!hidden);
			musketeers[1].gameObject.SetActive(!hidden);
			musketeers[2].gameObject.SetActive(!hidden);
		}
		
		public void ShowMusketeers()
		{
			// Act 1 uses dance2, act 2 uses dance3, and any other act uses dance.
			string danceState = "dance";
			if(gameController.GetAct() == 1)
			{
				danceState = "dance2";	
			}
			else if(gameController.GetAct() == 2)
			{
				danceState = "dance3";
			}
			
			musketeers[0].gameObject.SetActive(true);
			musketeers[1].gameObject.SetActive(true);
			musketeers[2].gameObject.SetActive(true);
			
			for(int i = 0; i< musketeers.Count;i++)
			{
				StartCoroutine(musketeers[i].BackAndForth(danceState));
			}
		}
	
		/// <summary>
		/// Sends musketeers beyond 400 on either side off the nearest edge and knocks back those
		/// nearer the center.
		/// </summary>
		public void RemoveAllMusketeers()
		{
			for(int i = 0; i < musketeers.Count; i++)
			{
				if(musketeers[i].gameObject.transform.localPosition.x > 400)
				{
					ExitStageRight(musketeers[i].gameObject);
				}
				else if(musketeers[i].gameObject.transform.localPosition.x < -400)
				{
					ExitStageLeft(musketeers[i].gameObject);
				}
				else
				{
					KnockBack(musketeers[i].gameObject);
				}
			}
		}
		
		/// <summary>
		/// Picks uniformly among the musketeers still dancing, and does nothing if none are.
		/// </summary>
		public void RemoveRandomMusketeer()
		{
			List<Musketeer> tempList = new List<Musketeer>();
			for(int i = 0; i < musketeers.Count; i++)
			{
				if(musketeers[i].GetAnimState() == AnimState.DANCE)
					tempList.Add(musketeers[i]);
			}
			
			if(tempList.Count > 0)
			{
				int randM = (int)(UnityEngine.Random.value*tempList.Count);
				if(tempList[randM].gameObject.transform.localPosition.x > 400)
				{
					ExitStageRight(tempList[randM].gameObject);
				}
				else if(tempList[randM].gameObject.transform.localPosition.x < -400)
				{
					ExitStageLeft(tempList[randM].gameObject);
				}
				else
				{
					KnockBack(tempList[randM].gameObject);
				}
				
				RepositionMusketeers();
			}
		}
		
		/// <summary>
		/// With two left, the one with the lower x moves to -400 and the other to 400; with one
		/// left, it moves to the center.
		/// </summary>
		protected void RepositionMusketeers()
		{
			if(numMusketeersRemaining == 2)
			{
				Musketeer first = null;
				Musketeer second = null;
				// Keeps first as the leftmost dancer, swapping the two when a later dancer lies
				// further left.
				for(int i = 0; i < musketeers.Count; i++)
				{
					if(musketeers[i].GetAnimState() == AnimState.DANCE)
					{
						if(first == null)
						{
							first = musketeers[i];
						}
						else if(first.gameObject.transform.localPosition.x < musketeers[i].gameObject.transform.localPosition.x)
						{
							second = musketeers[i];		
						}
						else
						{
							second = first;
							first = musketeers[i];
						}
					}
				}
				
				if(first != null && second != null)
				{
					first.updateXLane(-400);
					second.updateXLane(400);
				}
			}
			else if(numMusketeersRemaining == 1)
			{
				for(int i = 0; i < musketeers.Count; i++)
				{
					if(musketeers[i].GetAnimState() == AnimState.DANCE)
					{
						musketeers[i].updateXLane(0);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Only a matching musketeer that is still dancing is counted down. A target that is
		/// already leaving changes nothing, but it still triggers repositioning.
		/// </summary>
		public void KnockBack(GameObject targ)
		{
			for(int i = 0; i < musketeers.Count; i++)
			{
				if(targ == musketeers[i].gameObject && musketeers[i].GetAnimState() == AnimState.DANCE)
				{
					numMusketeersRemaining--;
					StartCoroutine(musketeers[i].KnockBack());
					break;
				}
			}
			if(numMusketeersRemaining == 0)
			{
				gameController.AllMusketeersDown();
			}
			
			RepositionMusketeers();
		}
		
		public void ExitStageLeft(GameObject targ)
		{
			for(int i = 0; i < musketeers.Count; i++)
			{
				if(targ == musketeers[i].gameObject && musketeers[i].GetAnimState() == AnimState.DANCE)
				{
					numMusketeersRemaining--;
					StartCoroutine(musketeers[i].ExitStageLeft());
					break;
				}
			}
			if(numMusketeersRemaining == 0)
			{
				gameController.AllMusketeersDown();
			}
			
			RepositionMusketeers();
		}
		
		public void ExitStageRight(GameObject targ)
		{
			for(int i = 0; i < musketeers.Count; i++)
			{
				if(targ == musketeers[i].gameObject && musketeers[i].GetAnimState() == AnimState.DANCE)
				{
					numMusketeersRemaining--;
					StartCoroutine(musketeers[i].ExitStageRight());
					break;
				}
			}
			if(numMusketeersRemaining == 0)
			{
				gameController.AllMusketeersDown();
			}
			
			RepositionMusketeers();
		}
		
		
		/// <summary>
		/// Uses a threshold of 300 rather than 400. A musketeer between 300 and 400 from center
		/// therefore leaves off the side here, but RemoveAllMusketeers would knock it back.
		/// </summary>
		public void RemoveFromStage(GameObject targ)
		{
			if(targ == null)
				return;
			
			if(targ.transform.localPosition.x < -300)
			{
				ExitStageLeft(targ);
			}
			else if(targ.transform.localPosition.x > 300)
			{
				ExitStageRight(targ);
			}
			else
			{
				KnockBack(targ);
			}
		}
		
		/// <summary>
		/// About three throws in ten get no target. Otherwise it picks uniformly among the dancing
		/// musketeers, or returns null if none are dancing.
		/// </summary>
		public GameObject GetTarget()
		{
			if(UnityEngine.Random.value > 0.7F)
				return null;
			
			List<Musketeer> tempList = new List<Musketeer>();
			for(int i = 0; i < musketeers.Count; i++)
			{
				if(musketeers[i].GetAnimState() == AnimState.DANCE)
					tempList.Add(musketeers[i]);
			}
			
			if(tempList.Count > 0)
			{
				int randM = (int)(UnityEngine.Random.value*tempList.Count);
				System.Diagnostics.Trace.TraceInformation("GetTarget targets is " + tempList[randM].gameObject.name);
				return tempList[randM].gameObject;
			}
			return null;
		}
		
		void Update() { }
		
		/// <summary>
		/// Clamped at 0, so callers such as the win table lookup never see a negative count.
		/// </summary>
		public int GetMusketeersRemaining()
		{
			return Mathf.Max(0,numMusketeersRemaining);
		}
	}
}
