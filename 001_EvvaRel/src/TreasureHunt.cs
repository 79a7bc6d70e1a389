/*
 * Holds one treasure-hunt event's id and time window taken from startup info, and handles its
 * asset bundle. The bundle name comes from the lower-cased event id; the bundle is downloaded on
 * request and its "treasureHuntUIConfig" asset is loaded. Prepared becomes true only once the
 * bundle is cached and loaded and the config is set, which is what the controller waits for.
 */
using System;
using DorveRo.Network.Models;
using UnityEngine;

public class TreasureHunt
{
    public string EventId { get; protected set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public TreasureHuntUIConfig UIConfig { get; protected set; }
    /// <summary>
    /// Cleared by the controller when the download times out; a cleared hunt skips asset loading.
    /// </summary>
    public bool isActive = true;

    public TreasureHunt(TreasureStartupInfo state)
    {
        FromQuestState(state);
    }

    public virtual bool Prepared
    {
        get
        {
            if (Downloaded && AssetBundleManager.IsBundleLoaded(GetAssetBundleName())
                && UIConfig != null)
            {
                return true;
            }
            return false;
        }
    }

    public virtual bool Downloaded
    {
        get
        {
            return AssetBundleManager.IsBundleCached(GetAssetBundleName());
        }
    }
    
    protected virtual void FromQuestState(TreasureStartupInfo state)
    {
        EventId = state.CurrentlyRunningEventID;

        // A missing end or start becomes default(DateTime), the minimum value, so a missing end
        // makes the time left negative.
        EndDate = state.EventEnd != null ? state.EventEnd.Value : default(DateTime);
        StartDate = state.EventStart != null ? state.EventStart.Value : default(DateTime);
    }

    public virtual string GetAssetBundleName()
    {
        // For example, an event id "Gold" gives "_meta/_treasurehunt/gold".
        return "_meta/_treasurehunt/" + EventId.ToLower();
    }

    public virtual void DownloadAssetBundle()
    {
        AssetBundleManager.StartBundleDownloadIfRequired(
            GetAssetBundleName(),
            false,
            false,
            false);
    }

    public virtual void LoadAssetsForView()
    {
        AssetBundleManager.GetAssetFromBundle<TreasureHuntUIConfig>(
            GetAssetBundleName(),
            "treasureHuntUIConfig",
            (config) =>
            {
                // A null config leaves UIConfig unset, so Prepared stays false.
                if (config != null)
                {
                    this.UIConfig = config;
                }
            }, true, false, true, true);
    }
}
