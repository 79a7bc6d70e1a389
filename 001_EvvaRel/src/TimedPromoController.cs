/*
 * Tracks which timed promotions apply to the player and when they end. Init parses promo JSON into
 * models, matches them against the player's promo groups from PlayerProgressManager and stores the
 * matches with end dates. Build, run as a coroutine after Init, starts an expiry timer for the
 * first active promotion and preloads its store asset bundle. Timer ticks go to registered
 * banners, and on expiry the check runs again. GetBundle chooses between a SetBundle override, the
 * active promotion's bundle and the default store bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network;
using UnityEngine;
using DorveRo.Network.Models;

public class TimedPromoController : MonoBehaviour
{
    private List<TimedPromoModel> timedPromoModels;
    /// <summary>
    /// Holds only the promo and group pairs that matched the player's records in Init.
    /// </summary>
    private List<TimedPromotion> activeTimedPromotions;
    private List<TimerAlertBanner> registeredBanners;

    private SimpleTimer promotionTimer;
    private string bundleId = ConfigManager.Config.GetBundleForStore(ConfigManager.Config.BUNDLE_STORE_DEFAULT);
    /// <summary>
    /// Set by SetBundle; it makes GetBundle return bundleId and keeps the preload callback from
    /// replacing it, and nothing in this class clears it.
    /// </summary>
    private bool overidden = false;
    public string CurrentPromoStore = string.Empty;

    //  Start a timer to end the active promotion and check again once it expires
    private void CheckForTimedPromotion(bool promoTimerExpired)
    {
        var promos = GetActiveTimedPromotion();
        // Only the first non-expired promotion is timed; an EndDate of DateTime.MinValue means it
        // never ends, so no timer is made. An EndDate ten minutes away gives a ten-minute timer.
        if (promos.Count() > 0 && promos.First().EndDate != DateTime.MinValue)
        {
            var promo = promos.First();
            promotionTimer = SimpleTimer.CreateSimpleTimer("TimedPromoTimer", 
                                                           (promo.EndDate - DateTime.Now), 
                                                           ()=>
                                                            {
                                                                // On expiry the timer is destroyed and the check
                                                                // reruns; GetActiveTimedPromotion drops ended
                                                                // entries, so the next one still running, if any,
                                                                // gets its own timer.
                                                                promotionTimer.Destroy();
                                                                promotionTimer = null;
                                                                CheckForTimedPromotion(true);
                                                            }, 1.0f);
            promotionTimer.RegisterForTick(HandleTick);

            promotionTimer.StartTimer();
        }

        // The refresh event fires on every check, whether or not a timer started.
        EventManager.OnTimedPromotionRefresh();
    }

    private void HandleTick(TimeSpan timeRemaining)
    {
        foreach (var banner in registeredBanners)
        {
            banner.UpdateTimer(timeRemaining);
        }
    }

    private IEnumerator coPreloadPromoStoreBundle()
    {
        // This local shadows the field; the chosen name is published in CurrentPromoStore before
        // the wait begins.
        var bundleId = GetBundle();
        CurrentPromoStore = bundleId;
        yield return AssetBundleManager.WaitForBundle(bundleId, null, (loadSuccess) =>
        {
            // The field takes the preloaded name only if SetBundle has not run in the meantime.
            if (!overidden)
            {
                this.bundleId = bundleId;
            }
        } , persistent: true, timeout: float.MaxValue);
    }

    public void SetBundle(string bundleId)
    {
        // The store name is mapped through the config, just like the other bundle lookups.
        this.bundleId = ConfigManager.Config.GetBundleForStore(bundleId);
        this.overidden = true;
    }

    public string GetBundle()
    {
        if (overidden)
            return this.bundleId;
        else 
        {   
            var promos = GetActiveTimedPromotion();
            if (promos.Count() > 0)
            {
                return ConfigManager.Config.GetBundleForStore(promos.First().Group.BundleId);
            }
            else return ConfigManager.Config.GetBundleForStore(
                ConfigManager.Config.BUNDLE_STORE_DEFAULT);
        }
    }

    //====================================================================================================================================
    // PUBLIC FUNCTIONS
    //====================================================================================================================================

    public static TimedPromoController Create()
    {
        GameObject obj = new GameObject("TimedPromoController");
        TimedPromoController pmc = obj.AddComponent<TimedPromoController>();

        return pmc;
    }

    public void Init(Dictionary<string, object> promoData)
    {
        timedPromoModels = new List<TimedPromoModel>();
        activeTimedPromotions = new List<TimedPromotion>();
        registeredBanners = new List<TimerAlertBanner>();

        // The lists are created before this return, so null data leaves empty lists. Otherwise
        // promoData must hold a List<object> under "TimedPromotions".
        if (promoData == null) return;

        //  Parse the promos into their datastructures
        foreach (var promo in (promoData["TimedPromotions"] as List<object>))
        {
            var model = new TimedPromoModel();
            model.FromJson(promo);
            timedPromoModels.Add(model);
        }

        //  Figure out which promos are currently active and in what group
        var activePromoGroups = PlayerProgressManager.GetInstance().GetPromoGroups();
        // This query keeps the player's group records whose Id matches a parsed PromoId. The next
        // one pairs each record with its model and the model group whose GroupId equals the
        // record's Group. A record with a two-hour Duration ends two hours after Init runs, and
        // one without a Duration gets DateTime.MinValue.
        var activePromos = from p in timedPromoModels 
                            from o in activePromoGroups.Where(x => x.Id.Equals(p.PromoId))
                            select o;

        //  Since we only want to store the active models we no longer need the reference to the stored models
        activeTimedPromotions = (from p in activePromos
                                    from o in timedPromoModels.Where(tp=>tp.PromoId.Equals(p.Id))
                                    from m in o.Groups.Where(g=>g.GroupId.Equals(p.Group))
                                    select new TimedPromotion(o, m,  
                                                                p.Duration.HasValue? 
                                                                DateTime.Now.Add(p.Duration??TimeSpan.Zero):
                                                                DateTime.MinValue)).ToList();
    }

    public IEnumerator Build()
    {

        CheckForTimedPromotion(false);


        //  Pre-load the store for when the dialog appears
        yield return base.StartCoroutine(coPreloadPromoStoreBundle());
    }

    public void RegisterTimerBanner(TimerAlertBanner timerBanner)
    {
        // Banners registered before Init are silently dropped.
        if (registeredBanners != null)
        {
            registeredBanners.Add(timerBanner);
        }
    }

    public void DetachTimerBanner(TimerAlertBanner timerBanner)
    {
        if (registeredBanners != null)
        {
            registeredBanners.Remove(timerBanner);
        }
    }
    
    //====================================================================================================================================
    // ACCESSORS & MUTATORS
    //====================================================================================================================================

    public TimedPromoGroup GetActiveTimedPromoGroup()
    {
        var activePromoGroups = PlayerProgressManager.GetInstance().GetPromoGroups();
        // Unlike GetActiveTimedPromotion, this reads the models directly and ignores end dates.
        var activePromos = (from p in timedPromoModels
                            where activePromoGroups.Any(x => x.Id.Equals(p.PromoId))
                            select p);

        // A group is accepted if any player record names its GroupId. The first such group is
        // returned, or null.
        var activeGroups = (from tpm in activePromos
                            from tpg in tpm.Groups
                            where activePromoGroups.Any(p => p.Group.Equals(tpg.GroupId))
                            select tpg);
        return activeGroups.Count() > 0 ? activeGroups.First() : null;
    }

    public TimedPromoModel GetActiveTimedPromoModel()
    {
        var activePromoGroups = PlayerProgressManager.GetInstance().GetPromoGroups();
        var activePromos = (from p in timedPromoModels
                            where activePromoGroups.Any(x => x.Id.Equals(p.PromoId))
                            select p);

        return activePromos.Count() > 0 ? activePromos.First() : null;
    }

    public List<TimedPromotion> GetActiveTimedPromotion()
    {
        // Returns at most one entry: the first in list order that has no end date or ends after
        // now.
        return (from x in activeTimedPromotions
                where x.EndDate == DateTime.MinValue ? true : x.EndDate.CompareTo(DateTime.Now) > 0
                select x).Take<TimedPromotion>(1).ToList<TimedPromotion>();
    }

    public TimeSpan GetTimeRemainingInPromotion()
    {
        var active = GetActiveTimedPromotion();
        // Gives zero when nothing is active; for a promotion with no end date the subtraction
        // starts from DateTime.MinValue.
        return active.Count > 0 ? active.First().EndDate - DateTime.Now : TimeSpan.Zero;
    }
}


/// <summary>
/// Links a model, the group the player is in and an end date, where DateTime.MinValue means no end.
/// </summary>
public struct TimedPromotion
{
    public TimedPromoModel Model;
    public TimedPromoGroup Group;
    public DateTime EndDate;

    public TimedPromotion(TimedPromoModel model, TimedPromoGroup group, DateTime end)
    {
        this.Model = model;
        this.Group = group;
        this.EndDate = end;
    }
}
