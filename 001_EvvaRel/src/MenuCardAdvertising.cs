/*
 * Keeps two lists of advertising card configs for each menu type: one goes before a menu's own
 * entries and one goes after. Both dictionaries come from ConfigManager in the constructor. They
 * are reached through lazily filled getters, so AddMenuCardAdvertising, GetNumberMenuCardAdEntries
 * and the builder all work on the same dictionary objects.
 * CreateCardConfigDictionaryWithMenuAdvertisingCardConfig reads both lists through
 * GetMenuAdvertisingCardConfigByMenuType. It then lays out the leading ads, the real entries and
 * the trailing ads under consecutive integer keys starting at 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuCardAdvertising
{
    /// <summary>
    /// FIRST selects the leading-ads dictionary in AddMenuCardAdvertising; every other value, LAST
    /// included, selects the trailing one.
    /// </summary>
    public enum InjectionPoint
    {
        FIRST = 0,
        LAST  = 1,
    }
    
    public enum MenuType
    {
        MAIN                    = 0,
        GAMES                   = 1,
        REWARDS_PARTNERS        = 2,
        REWARDS_FEATURED        = 3,
        REWARDS_CATEGORIES      = 4,
        REWARDS_PRICE           = 5,
        REWARDS_DETAIL          = 6,
        WALLET                  = 7
    }
    
    /// <summary>
    /// Cached reference to the leading-ads dictionary; it stays null until
    /// preMenuAdvertisingCardConfig is first read.
    /// </summary>
    private Dictionary<MenuType, List<MenuAdvertisingCardConfig>> _preMenuAdvertisingCardConfig = null;
    private Dictionary<MenuType, List<MenuAdvertisingCardConfig>> _postMenuAdvertisingCardConfig = null;
    
    public MenuCardAdvertising()
    {
        // Passing true asks for the leading-ads config, and false in the next statement asks for
        // the trailing one; the `as` cast yields null when the returned object is not this exact
        // dictionary type.
        DefaultPreMenuAdvertisingCardConfig = ConfigManager.Config.GetMenuCardConfig(true) as Dictionary<MenuType, List<MenuAdvertisingCardConfig>>;
        
        DefaultPostMenuAdvertisingCardConfig = ConfigManager.Config.GetMenuCardConfig(false) as Dictionary<MenuType, List<MenuAdvertisingCardConfig>>;
    }
    
    protected Dictionary<MenuType, List<MenuAdvertisingCardConfig>> preMenuAdvertisingCardConfig
    {
        get
        {
            // Fills the cache from the default property on first read. Only the reference is
            // copied, so adds made through this getter also show in
            // DefaultPreMenuAdvertisingCardConfig. While the default is null, this check repeats
            // on every read.
            if(_preMenuAdvertisingCardConfig == null)
            {
                _preMenuAdvertisingCardConfig = DefaultPreMenuAdvertisingCardConfig;
            }
            
            return _preMenuAdvertisingCardConfig;
        }
    }
    
    protected Dictionary<MenuType, List<MenuAdvertisingCardConfig>> postMenuAdvertisingCardConfig
    {
        get
        {
            if(_postMenuAdvertisingCardConfig == null)
            {
                _postMenuAdvertisingCardConfig = DefaultPostMenuAdvertisingCardConfig;
            }
            
            return _postMenuAdvertisingCardConfig;
        }
    }
    
    /// <summary>
    /// Set in the constructor; a subclass can replace it, but the change only takes effect if made
    /// before the matching getter first caches it.
    /// </summary>
    public Dictionary<MenuType, List<MenuAdvertisingCardConfig>> DefaultPreMenuAdvertisingCardConfig {get; protected set;}
    public Dictionary<MenuType, List<MenuAdvertisingCardConfig>> DefaultPostMenuAdvertisingCardConfig {get; protected set;}
    
    
    /// <summary>
    /// Appends config to the list for menuType and creates that list on the first add. Duplicates
    /// are kept, and the method always returns true.
    /// </summary>
    public bool AddMenuCardAdvertising(MenuAdvertisingCardConfig config, MenuType menuType, InjectionPoint location)
    {
        Dictionary<MenuType, List<MenuAdvertisingCardConfig>> menuCardAdvertisingConfig = null;
        
        if(location == InjectionPoint.FIRST)
        {
            menuCardAdvertisingConfig = preMenuAdvertisingCardConfig;
        }
        else
        {
            menuCardAdvertisingConfig = postMenuAdvertisingCardConfig;
        }
        
        if(menuCardAdvertisingConfig.ContainsKey(menuType) == true)
        {
            menuCardAdvertisingConfig[menuType].Add(config);
        }
        else
        {
            List<MenuAdvertisingCardConfig> menuAdvertisingCardConfigList = new List<MenuAdvertisingCardConfig>();
            menuAdvertisingCardConfigList.Add(config);
            
            menuCardAdvertisingConfig.Add(menuType, menuAdvertisingCardConfigList);
        }
        
        return true;
    }
    
    /// <summary>
    /// Sums the leading and trailing ads for menuType; for example, 2 leading and 1 trailing give
    /// 3. A menu type absent from both dictionaries gives 0.
    /// </summary>
    public int GetNumberMenuCardAdEntries(MenuType menuType)
    {
        int numInjectableSlots = 0;
        if (preMenuAdvertisingCardConfig.ContainsKey(menuType))
        {
            numInjectableSlots += preMenuAdvertisingCardConfig[menuType].Count;
        }
        if (postMenuAdvertisingCardConfig.ContainsKey(menuType))
        {
            numInjectableSlots += postMenuAdvertisingCardConfig[menuType].Count;
        }
        return numInjectableSlots;
    }

    /// <summary>
    /// Example trace with 2 leading ads, 3 entries and 1 trailing ad: keys 0–1 hold the ads, 2–4
    /// hold menuEntries[0..2] and 5 holds the trailing ad, six cards in all. Ad cards pass their
    /// bundle, prefab and config plus a trailing true; menu entries pass nulls and the entry
    /// itself.
    /// </summary>
    public Dictionary<int, CardConfig> CreateCardConfigDictionaryWithMenuAdvertisingCardConfig<T>(IList<T> menuEntries, MenuType menuType)
    {
        Dictionary<int, CardConfig> MenuCards = new Dictionary<int, CardConfig>();
        
        // inject some advertising menu cards at the beginning
        List<MenuAdvertisingCardConfig> menuAdvertisingCardConfigs = GetMenuAdvertisingCardConfigByMenuType(menuType, InjectionPoint.FIRST);
        for(int idx = 0; idx < menuAdvertisingCardConfigs.Count; idx++)
        {
            MenuCards.Add(idx, new CardConfig(menuAdvertisingCardConfigs[idx].cardPrefabBundle, menuAdvertisingCardConfigs[idx].cardPrefab, null, menuAdvertisingCardConfigs[idx], true));
        }
        
        // inject the actual menu cards
        int injctionOffset = MenuCards.Count;
        // i starts at the offset so entry keys follow the leading ads without gaps, while i -
        // injctionOffset indexes menuEntries from 0.
        for (int i = injctionOffset; i < menuEntries.Count + injctionOffset; i++)
        {
            MenuCards.Add(i, new CardConfig(null, null, null, menuEntries[i - injctionOffset]));
        }
        
        // inject advertising menu entries at the end
        List<MenuAdvertisingCardConfig> menuAdvertisingCardConfigsEnd = GetMenuAdvertisingCardConfigByMenuType(menuType, InjectionPoint.LAST);
        
        // Re-read after the entries are added, so the trailing ads start right after the last
        // entry key.
        injctionOffset = MenuCards.Count;
        for (int i = injctionOffset; i < (menuAdvertisingCardConfigsEnd.Count + injctionOffset); i++)
        {
            MenuCards.Add(i, new CardConfig(menuAdvertisingCardConfigsEnd[i - injctionOffset].cardPrefabBundle, menuAdvertisingCardConfigsEnd[i - injctionOffset].cardPrefab, null, menuAdvertisingCardConfigsEnd[i - injctionOffset], true));        
        }
        
        return MenuCards;
    }
    
    /// <summary>
    /// When the key is present, returns the stored list itself, so changes a caller makes to it
    /// change the config. Otherwise returns a new empty list, so a missing menu type never yields
    /// null.
    /// </summary>
    public List<MenuAdvertisingCardConfig> GetMenuAdvertisingCardConfigByMenuType(MenuType menuType, InjectionPoint firstOrLast)
    {
        switch(firstOrLast)
        {
            case InjectionPoint.FIRST:
                if (preMenuAdvertisingCardConfig.ContainsKey(menuType))
                {
                    return preMenuAdvertisingCardConfig[menuType];
                }
                break;
            case InjectionPoint.LAST:
                if (postMenuAdvertisingCardConfig.ContainsKey(menuType))
                {
                    return postMenuAdvertisingCardConfig[menuType];
                }
                break;
        }
        return new List<MenuAdvertisingCardConfig>();
    }
}
