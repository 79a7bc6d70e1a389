/*
 * Base for sub-views loaded by a tiered controller. It tracks the objects and HUD items it owns,
 * cascades the HUD items in on appearance and out on closing, and destroys them with its own
 * GameObject on teardown. The opening and closing animations are virtual coroutines, and their
 * base versions are exposed under separate names that overrides can call. Each HUD item waits one
 * tuned cascade interval before it shows or hides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Exists primarily to assist with distinguishing the class in EventManager.
/// Thus, it does *not* inherit from TieredController anymore.
/// </summary>
public class SubViewController : ViewController
{
    protected List<GameObject> viewObjects = new List<GameObject>();
    protected List<HUDItem> subViewHUDItems = new List<HUDItem>();
    protected IEnumerator openingAnimationCoroutine;
    public Celebration currentCelebration;

    public string GameID;

    protected void DestroyViewObjects()
    {
        for (int i = 0; i < viewObjects.Count; i++)
        {
            Destroy(viewObjects[i]);
        }

        viewObjects.Clear();

        for (int i = 0; i < subViewHUDItems.Count; i++)
        {
            Destroy(subViewHUDItems[i]);
        }

        subViewHUDItems.Clear();
		
		// The controller's own GameObject is destroyed last, after the owned objects and HUD
		// items.
		Destroy(gameObject);
    }

    public IEnumerator ShowSubViewHUDItems()
    {
        foreach(HUDItem hi in subViewHUDItems)
        {		
			// The wait comes before each item, so the first item also appears only after one
			// interval; with n items the cascade takes n intervals.
			yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.SUBVIEW_HUD_ITEMS_CASCADE_INTERVAL));
            hi.Show(0.25f);
        }
    }

    public IEnumerator HideSubViewHUDItems()
    {
        foreach(HUDItem hi in subViewHUDItems)
        {
			yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.SUBVIEW_HUD_ITEMS_CASCADE_INTERVAL));
            hi.Hide(null,0.25f);
        }
    }

    public virtual string GetDisplayName() { return null; }

    public virtual string GetSubviewName() { return "Not_Set";}

    public override void OnViewDidAppear()
    {
        base.OnViewDidAppear();
        StartCoroutine(ShowSubViewHUDItems());
    }
    
    public IEnumerator Base_SubViewController_PlayOpeningAnimation()
    {
        yield return null;
    }
    
    public virtual IEnumerator PlayOpeningAnimation()
    {
		openingAnimationCoroutine = Base_SubViewController_PlayOpeningAnimation();
        yield return StartCoroutine(openingAnimationCoroutine);
    }

    public IEnumerator Base_SubViewController_PlayClosingAnimation()
    {
        if (subViewHUDItems.Count > 0)
        {
            foreach (HUDItem hi in subViewHUDItems)
            {
                yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.SUBVIEW_HUD_ITEMS_CASCADE_INTERVAL));
                hi.Hide(null, 0.25f);
            }

            // An extra interval follows the last hide, so closing with n items takes n+1
            // intervals; with no items it returns at once.
            yield return new WaitForSeconds(ConfigManager.Config.MasterAnimationTuner(ConfigManager.Config.SUBVIEW_HUD_ITEMS_CASCADE_INTERVAL));
        }
    }

    public virtual IEnumerator PlayClosingAnimation()
    {
        yield return StartCoroutine(Base_SubViewController_PlayClosingAnimation());
    }

	public override void DestroyView()
    {
        // Owned objects go first; DestroyViewObjects also destroys this GameObject before the base
        // DestroyView runs.
        DestroyViewObjects();
        base.DestroyView();
    }

    public virtual bool IsMainViewHUDItemVisible(MainViewHUDItem.Type type) { return true; }

    public void AddSubViewHUDItem(HUDItem item)
    {
        subViewHUDItems.Add(item);
    }
    public bool RemoveSubViewHUDItem(HUDItem item)
    {
        return subViewHUDItems.Remove(item);
    }
};
