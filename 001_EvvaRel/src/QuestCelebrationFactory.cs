/*
 * Plays a reward celebration as a coroutine. PlayCelebrationEffect picks an effect builder by type
 * and waits until the returned effect is gone. It then clears the reward objects and schedules the
 * alpha background for destruction. Callers set CurrentRewardParentObject, CurrentRewardObjects
 * and optionally AlphaBackground first, because the builders read them. The waterfall builders
 * return null here for subclasses to override.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestCelebrationFactory : MonoBehaviour
{
	public enum CelebrationType
	{
		  /// <summary>
		  /// Only the first member is numbered; the rest follow as 1, 2 and 3.
		  /// </summary>
		  StandardChipDoober = 0
		, ChipFlyEffect
		, ChipWaterfallBig
		, ChipWaterfallSmall
	};
	public GameObject CurrentRewardParentObject;
	public List<GameObject> CurrentRewardObjects = new List<GameObject>();
    private tk2dSprite alphaBackground;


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
        set
        {
            alphaBackground = value;
            if (alphaBackground != null)
            {
                // Assigning a sprite reparents it under this factory's object; assigning null only
                // clears the field.
                alphaBackground.gameObject.transform.parent = gameObject.transform;
            }
        }
    }

	public IEnumerator PlayCelebrationEffect(CelebrationType celebrationType, decimal amount, SubViewController view = null)
	{
		CelebrationEffect winEffect = null;
		switch(celebrationType)
		{
			case CelebrationType.StandardChipDoober:
				winEffect = GetStandardChipDoober(amount, view);
			break;

			case CelebrationType.ChipFlyEffect:
				winEffect = GetChipFlyEffect();
			break;
			
			case CelebrationType.ChipWaterfallBig:
				winEffect = GetChipWaterfallBig(amount, view);
			break;
			
			case CelebrationType.ChipWaterfallSmall:
				winEffect = GetChipWaterfallSmall(amount, view);
			break;			
		}
		// add a tiny buffer to allow them to get set
		yield return new WaitForEndOfFrame();  

		// if winEffect is null, we're done!
		if (winEffect == null)
		{
			CurrentRewardParentObject = null;
			CurrentRewardObjects.Clear();
			yield break;
		}
		
		// CelebrationEffect is a component, so Unity's equality treats a destroyed effect as null.
		// The loop ends once the effect's object is destroyed, as QuestRewardFlyEffect does after
		// its fly time.
		while(winEffect != null)
			yield return new WaitForEndOfFrame();
		
		CurrentRewardParentObject = null;
		CurrentRewardObjects.Clear();
        if (alphaBackground != null)
        {
            // The background is destroyed only on this path, half a second after the effect ends.
            // A null effect returns earlier and leaves it in place.
            GameObject.Destroy(alphaBackground.gameObject, 0.5f);
        }
	}

	protected virtual CelebrationEffect GetChipWaterfallSmall(decimal amount, SubViewController view)
	{
		return null;
	}
	
	protected virtual CelebrationEffect GetChipWaterfallBig(decimal amount, SubViewController view)
	{
		return null;
	}

	protected virtual CelebrationEffect GetStandardChipDoober(decimal amount, SubViewController view)
	{
		// Needs at least one entry in CurrentRewardObjects, because doobers spawn at the first
		// one's position. It returns null, so PlayCelebrationEffect finishes after one frame.
		EffectsManager.GetInstance().SpawnChipDoobersWithClaim(new Vector3[] { CurrentRewardObjects[0].transform.position }, (int)amount, ViewManager.GetInstance().GetMainView().AddChipClaim((int)amount));
		
		return null;
	}
	
	protected virtual CelebrationEffect GetChipFlyEffect()
	{
		QuestRewardFlyEffect questWinEffect = QuestRewardFlyEffect.CreateQuestRewardFlyEffect(CurrentRewardParentObject);
		
		if(questWinEffect != null)
		{
			questWinEffect.StartCoroutine(questWinEffect.WaitToFlyoff(CurrentRewardObjects, alphaBackground));
		}
		
		return questWinEffect;
	}
}
