/*
 * Plays the reward celebration for an adventure reward and picks an effect by celebration type.
 * PlayCelebrationEffect waits one frame. If the chosen getter returned an effect, it waits every
 * frame until that effect is destroyed, then clears the reward references and destroys the alpha
 * background after half a second. The chip doober and waterfall getters start their visuals
 * elsewhere and return null, so for those types the references are cleared after one frame and the
 * background is left in place. Subclasses can override each getter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdventureCelebration : MonoBehaviour
{
	#region Public Variables
	public GameObject CurrentRewardParentObject;
	public List<GameObject> CurrentRewardObjects = new List<GameObject>();
	#endregion

	#region Private Variables
	tk2dSprite alphaBackground;
	#endregion

	public virtual bool ShouldKeepAlphaForCelebration()
	{
		return false;
	}

	public virtual bool ShouldKeepRewardObject()
	{
		return false;
	}

	public tk2dSprite AlphaBackground
	{
		get { return alphaBackground; }
		set {
			alphaBackground = value;

			// Reparenting ties the background to this object's hierarchy, so it goes away if this
			// object is destroyed.
			if (alphaBackground != null)
				alphaBackground.gameObject.transform.parent = gameObject.transform;
		}
	}

	public IEnumerator PlayCelebrationEffect(AdventureCelebrationType celebrationType, long amount, SubViewController view)
	{
		CelebrationEffect winEffect = null;

		switch(celebrationType)
		{
			case AdventureCelebrationType.StandardChipDoober:
				winEffect = GetStandardChipDoober(amount, view);
				break;
			case AdventureCelebrationType.ChipFlyEffect:
				winEffect = GetChipFlyEffect();
				break;
			case AdventureCelebrationType.ChipWaterfallBig:
				winEffect = GetChipWaterfallBig(amount, view);
				break;
			case AdventureCelebrationType.ChipWaterfallSmall:
				winEffect = GetChipWaterfallSmall(amount, view);
				break;
		}
		yield return new WaitForEndOfFrame();
		
		if (winEffect == null)
		{
			CurrentRewardParentObject = null;
			CurrentRewardObjects.Clear();
			
			yield break;
		}
		
		// Unity's overloaded null check turns true once the effect component is destroyed, for
		// example when AdventureFlyEffect destroys its game object after the fly time.
		while (winEffect != null)
			yield return new WaitForEndOfFrame();
		
		CurrentRewardParentObject = null;
		CurrentRewardObjects.Clear();
		
		if(alphaBackground != null)
			Destroy(alphaBackground.gameObject, 0.5f);
	}

	protected virtual CelebrationEffect GetChipWaterfallSmall(long amount, SubViewController view)
	{	
		// Convert.ToInt32 throws an OverflowException for amounts above int.MaxValue.
		this.StartCoroutine(EffectsManager.GetInstance().WinCelebrationEffectsCtrller.ShowAdventureWin(Convert.ToInt32(amount), long.MinValue));
		
		return null;
	}

	protected virtual CelebrationEffect GetChipWaterfallBig(long amount, SubViewController view)
	{
		this.StartCoroutine(EffectsManager.GetInstance().WinCelebrationEffectsCtrller.ShowAdventureWin(Convert.ToInt32(amount), long.MinValue));

		return null;
	}

	protected virtual CelebrationEffect GetStandardChipDoober(long amount, SubViewController view)
	{
		// Needs at least one entry in CurrentRewardObjects; the first object's position is the
		// spawn point.
		EffectsManager.GetInstance().SpawnChipDoobersWithClaim(new Vector3[] { CurrentRewardObjects[0].transform.position },
															   Convert.ToInt32(amount), 
															   ViewManager.GetInstance().GetMainView().AddChipClaim(Convert.ToInt32(amount))
															  );
		
		return null;
	}

	protected virtual CelebrationEffect GetChipFlyEffect()
	{
		// The component lands on CurrentRewardParentObject, so PlayCelebrationEffect keeps waiting
		// until that object is destroyed.
		AdventureFlyEffect flyEffect = AdventureFlyEffect.CreateFlyEffect(CurrentRewardParentObject);

		if(flyEffect != null)
		{
			flyEffect.StartCoroutine(flyEffect.WaitToFlyoff(CurrentRewardObjects, alphaBackground));
		}

		return flyEffect;
	}
}
