/*
 * Loads the game catalogue from a JSON asset and answers per-game lookups.
 * GameListController.FetchData downloads gamelist.json from the definitions bundle. GameList
 * deserializes it into entries and parses each engine version string into the enum. Lookups by
 * name scan entries in order; all except the public-name lookup skip entries that isEntryActive
 * rejects. An entry with a promoId is active only while the meta info reports that promo active
 * for the entry's group or the "default" group.
 */
using Newtonsoft.Json;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


using UnityEngine;


public class GameListEntry
{
    [JsonProperty]
    public string GameName{ get; set; }

    [JsonProperty]
    public string PublicName{ get; set; }

    [JsonProperty]
    public string ConfigName{ get; set; }

    [JsonProperty]
    public string AssetsName{ get; set; }

    [JsonProperty]      
    public string ProgressiveName{ get; set; }

    [JsonProperty]
    public string GameEngineVersion{ get; set; }

    /// <summary>
    /// Not read from JSON; the GameList constructor fills it. When GameEngineVersion is missing,
    /// empty or unparseable, it stays at the enum default, Version1.
    /// </summary>
    public GameEngine2.GameEngineCommonConfig.GameEngineVersion ParsedGameEngineVersion{ get; set; }

    /// <summary>
    /// Free text that GameFilterContainsKey searches case-insensitively.
    /// </summary>
    [JsonProperty]
    public string FilterKeys{ get; set; }

        /// <summary>
        /// When non-empty, the entry counts as active only while this promo is active; see
        /// isEntryActive.
        /// </summary>
        [JsonProperty]
    public string promoId {get ; set;}

    [JsonProperty]
    public string groupId {get; set;}


}

public class GameList
{
    [JsonProperty]
    public List<GameListEntry> List{ get; set; }

    /// <summary>
    /// Expects the raw JSON text to be a top-level array of entries, not an object with a List
    /// field.
    /// </summary>
    public GameList(string asset)
    {
        List = JsonConvert.DeserializeObject<List<GameListEntry>>(asset);

        foreach (GameListEntry entry in List)
        {
      if (entry.GameEngineVersion != null && entry.GameEngineVersion != String.Empty)
      {
        // Enum.Parse is case-sensitive here but accepts aliases and numbers: "GE1" gives Version1
        // and "1" gives Version2, while "version2" throws and leaves Version1.
        try
        {
          // Parse the game engine version string.
          entry.ParsedGameEngineVersion = 
            (GameEngine2.GameEngineCommonConfig.GameEngineVersion) Enum.Parse(typeof(GameEngine2.GameEngineCommonConfig.GameEngineVersion), entry.GameEngineVersion);
        }
        catch
        {
          // Trap all exceptions because we have to default the game engine version.
          Trace.TraceWarning("Could not find game engine version for string: [" + entry.GameEngineVersion + "]");
        }
      }
        }
    }
}

public class GameListController: ICachedDataController
{
    private const string GAME_LIST = "gamelist.json";

    // Link to the external download handler
    private Dorvero.IExternalDownloadHandler DownloadHandler;

    // This is here because it has memory during the session.
    protected int? currentGame = null;

    public GameListController(Dorvero.IExternalDownloadHandler downloadHandler)
    {
        DownloadHandler = downloadHandler;
    }

    public GameList GameList
    {
        get;
        set;
    }

    /// <summary>
    /// Yields on the download so callers can wait for it. On success GameList is replaced by a
    /// fresh parse; on a null asset an error is traced and failureCallback, if given, is called.
    /// GetGameNameByIndex, GetCurrentGameName, SetCurrentGameByName, getActiveGameNameList and
    /// isEntryActive use GameList without a null check, so they need this to have succeeded first.
    /// </summary>
    public IEnumerator FetchData(Action failureCallback = null)
  {
    yield return
      DownloadHandler.downloadAsset<TextAsset>(GAME_LIST, GameEngine2.GameEngineCommonConfig.BUNDLE_DATA_DRIVEN_CONFIGS,
        (asset) =>
        {
          if (asset != null)
          {
            GameList = new GameList(asset.text);
          }
          else
          {
            Trace.TraceError(GAME_LIST + " failed to load!");
            if (failureCallback != null)
              failureCallback();
          }
        });
  }

  /// <summary>
  /// Out-of-range indices, negative ones included, give null instead of throwing.
  /// </summary>
  public string GetGameNameByIndex(int index)
  {
    if (index >= 0 && index < GameList.List.Count)
      return GameList.List[index].GameName;
    else
      return null;
  }

  /// <summary>
  /// Needs a current game; while currentGame is unset, .Value throws InvalidOperationException.
  /// </summary>
  public string GetCurrentGameName()
  {
    return GameList.List[currentGame.Value].GameName;
  }

  public int? GetCurrentGameIndex()
  {
    return currentGame;
  }

  /// <summary>
  /// No range check; the index is stored as given.
  /// </summary>
  public void SetCurrentGameIndex(int index)
  {
    this.currentGame = index;

  }

  /// <summary>
  /// Takes the first entry whose name matches exactly, active or not. An unknown name leaves the
  /// current game unchanged.
  /// </summary>
  public void SetCurrentGameByName(string name)
  {
    for (int i = 0; i < GameList.List.Count; i++)
    {
      if (name == GameList.List[i].GameName)
      {
        currentGame = i;
        break;
      }
    }

  }
  /// <summary>
  /// Names of active entries in list order; a name repeated in the JSON appears once per active
  /// entry.
  /// </summary>
  public List<string> getActiveGameNameList(){
    List<string> ret = new List<string>();
    for (int i = 0; i < GameList.List.Count; i++)
    {
      if(isEntryActive(i)){
        ret.Add(GameList.List[i].GameName);
      }
    }
    return ret;
  }

  /// <summary>
  /// An entry with no promoId is active. With one, it is active if MetaInfo reports the promo
  /// active for the entry's groupId or for the "default" group. An index at or past the end gives
  /// false.
  /// </summary>
  public bool isEntryActive(int index){

    if(index < GameList.List.Count) {
      if (GameList.List[index].promoId != null && GameList.List[index].promoId != String.Empty) {
        if (GameEngine2.GE2GameManager.GetInstance().MetaInfo.GetPromoGroupActive(GameList.List[index].promoId, GameList.List[index].groupId) 
          || GameEngine2.GE2GameManager.GetInstance().MetaInfo.GetPromoGroupActive(GameList.List[index].promoId, "default")){
          return true;
        }
      } else {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Uses the first active entry with this name, so a later duplicate wins when an earlier one is
  /// inactive. With no active match or no list loaded, the result is Version1.
  /// </summary>
  public GameEngine2.GameEngineCommonConfig.GameEngineVersion getVersionByGameName(string name)
  {
    if (GameList != null && GameList.List != null)
    {
      for (int i = 0; i < GameList.List.Count; i++)
      {
        if (GameList.List[i] != null && name == GameList.List[i].GameName)
        {
          if(!isEntryActive(i))
          continue;
          return GameList.List[i].ParsedGameEngineVersion;
        }
      }
    }
    return GameEngine2.GameEngineCommonConfig.GameEngineVersion.Version1;
  }

  /// <summary>
  /// Case-insensitive substring test on the first active matching entry's FilterKeys: keys
  /// "Slots,New" with key "new" give true, as would "ew". A matching entry with null FilterKeys is
  /// passed over and the scan continues. A null or empty key is always false.
  /// </summary>
  public bool GameFilterContainsKey(string name, string key)
  {
    if(key == null || key == String.Empty)
      return false;

    if (GameList != null && GameList.List != null)
    {
      for (int i = 0; i < GameList.List.Count; i++)
      {
        if (GameList.List[i] != null && name == GameList.List[i].GameName)
        {
           if(!isEntryActive(i))
          continue;

                 if(GameList.List[i].FilterKeys != null)
          return GameList.List[i].FilterKeys.ToLower().Contains(key.ToLower());
        }
      }
    }
     return false; 
  }

  /// <summary>
  /// The first active entry with this name supplies ConfigName, or the name itself when ConfigName
  /// is empty. With no active match, the name comes back unchanged.
  /// </summary>
  public string getConfigNameByGameName(string name)
  {

    if (GameList != null && GameList.List != null)
    {
      for (int i = 0; i < GameList.List.Count; i++)
      {
        if (GameList.List[i] != null && name == GameList.List[i].GameName){

          if(!isEntryActive(i))
          continue;
          
          if(GameList.List[i].ConfigName != null && GameList.List[i].ConfigName.Length > 0)
            return GameList.List[i].ConfigName;
          else
            return name;
        }
      }
    }
    return name;
  }

  /// <summary>
  /// Same rules as getConfigNameByGameName, applied to AssetsName.
  /// </summary>
  public string getAssetsNameByGameName(string name)
  {

    if (GameList != null && GameList.List != null)
    {
      for (int i = 0; i < GameList.List.Count; i++)
      {
        if (GameList.List[i] != null && name == GameList.List[i].GameName){

          if(!isEntryActive(i))
          continue;

          if(GameList.List[i].AssetsName != null && GameList.List[i].AssetsName.Length > 0)
            return GameList.List[i].AssetsName;
          else
            return name;
        }
      }
    }
    return name;
  }

  /// <summary>
  /// This lookup does not call isEntryActive, so the first entry with the name is used even while
  /// its promo is inactive.
  /// </summary>
  public string getPublicNameByGameName(string name)
  {

    if (GameList != null && GameList.List != null)
    {
      for (int i = 0; i < GameList.List.Count; i++)
      {
        if (GameList.List[i] != null && name == GameList.List[i].GameName){
          if(GameList.List[i].PublicName != null && GameList.List[i].PublicName.Length > 0)
            return GameList.List[i].PublicName;
          else
            return name;
        }
      }
    }
    return name;
  }
}
