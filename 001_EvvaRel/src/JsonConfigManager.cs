/*
 * Loads a per-game JSON config from the data-driven config asset bundle and indexes it.
 * CoLoadJsonConfig runs as a coroutine: it fetches the text asset and deserialises it into nested
 * dictionaries. RecursiveParse then files each named definition into a flat lookup, tagged with
 * its enclosing class name. Loaded and eventLoadComplete mark the end of the load; GetConfig,
 * GetDefinition and GetTypeByName read the parsed data, so they need a completed load.
 */
using DorveRo.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class JsonConfigManager : Manager
{
    public delegate void LoadCompleteHandler(string gameName);

    private static JsonConfigManager _instance;

    protected System.IO.StreamReader m_reader;
    protected Dictionary<string, object> m_dictConfig;

    protected Dictionary<string, object> m_flatLookup;

    public event LoadCompleteHandler eventLoadComplete;

    public static JsonConfigManager GetInstance()
    {
        return Manager.GetInstance<JsonConfigManager>(ref _instance);
    }

    public bool Loaded { get; protected set; }

    protected override void Initialize()
    {
        base.Initialize();
    }

    public IEnumerator CoLoadJsonConfig(string gameName)
    {
        this.Loaded = false;

        string bundleName = GameEngine2.GameEngineCommonConfig.BUNDLE_DATA_DRIVEN_CONFIGS;
        string assetPath = string.Format("{0}.json", gameName);
        AssetBundleManager bundleManager = AssetBundleManager.GetInstance();
        
        // Exits only when the bundle lists its files and this game's file is missing; a bundle
        // with no file list goes on to the load. Every early exit leaves Loaded false and raises
        // no event.
        if (bundleManager.GetFilesInBundle(bundleName) != null && !bundleManager.IsAssetInBundle(bundleName, assetPath))
        {
            // The game data driven config is not stored in the bundle.
            // Most likely in unit tests and we should keep using the configs in the StreamingAssets folder.
            yield break;
        }

        Coroutine<TextAsset> loadCoroutine = null;

        try
        {
            loadCoroutine = AssetBundleManager.GetAssetFromBundle<TextAsset>(bundleName, assetPath, true, false, false, true);
        }
        catch (Exception ex)
        {
            Trace.TraceError("Failed to load asset from bundle:" + ex.Message);
        }

        yield return loadCoroutine.coroutine;

        TextAsset asset = loadCoroutine.Value;

        if (asset == null)
        {
            Trace.TraceError("Failed to load json file for game: " + gameName);
            yield break;
        }

        string jsonString = asset.text;

        // The deserialiser's result is cast to a string-keyed dictionary, so the root of the file
        // must be a JSON object.
        m_dictConfig = (Dictionary<string, object>)DorveRo.Network.JSONWrapper.Deserialize(jsonString, DorveRo.Network.JSONWrapper.JSONLibrary.JSONFX);

        // build a flat lookup for all the definitions
        m_flatLookup = new Dictionary<string,object>();
        // Each load builds a fresh lookup, which drops the definitions of the previously loaded
        // game. Lower-case keys at the root get the class name "object".
        RecursiveParse(m_dictConfig, "object");

        this.Loaded = true;

        if (eventLoadComplete != null)
            eventLoadComplete.Invoke(gameName);
    }

    private void RecursiveParse(Dictionary<string, object> dictionaryTree, string treeName)
    {
        foreach (KeyValuePair<string, object> entry in dictionaryTree)
        {
            Dictionary<string, object> classBranch = entry.Value as Dictionary<string, object>;

            if (classBranch == null)
            {
                Trace.TraceError("JSON data has error and can not be converted to a dictionary object.");
            }
            else
            {
                if (Char.IsUpper(entry.Key[0]))
                {
                    // class names start with Capital letters.
                    RecursiveParse(classBranch, entry.Key);
                }
                else if (entry.Key == "@instances")
                {
                    RecursiveParse(classBranch, treeName);
                }
                else
                {
                    // add to the flat lookup
                    AddFlatLookupEntry(classBranch, entry.Key, treeName);
                }
            }
        }
    }

    private void AddFlatLookupEntry(Dictionary<string, object> entry, string entryName, string className)
    {
        // Dictionary.Add throws on a repeated key, so definition names must be unique across the
        // file, and no definition may already hold "@class". The tag is written into the parsed
        // dictionary itself, so GetConfig results carry it too.
        m_flatLookup.Add(entryName, entry);
        entry.Add("@class", className);
    }

    public JsonGameDefinition GetConfig(string gameName)
    {
        // Only top-level keys are looked up; an unknown game yields an empty JsonGameDefinition
        // rather than null.
        if (m_dictConfig.ContainsKey(gameName))
            return new JsonGameDefinition(gameName, m_dictConfig[gameName] as Dictionary<string, object>);
        else
            return new JsonGameDefinition();
    }

    public Dictionary<string, object> GetDefinition(string definitionName)
    {
        if (m_flatLookup.ContainsKey(definitionName))
            return (Dictionary<string, object>) m_flatLookup[definitionName];

        return null;
    }

    public Type GetTypeByName(string definitionName)
    {
        Dictionary<string, object> entry = JsonConfigManager.GetInstance().GetDefinition(definitionName);
        if (entry != null && entry.ContainsKey("@class"))
        {
            string type = entry["@class"] as string;

            // Type.GetType resolves the stored class name as written and returns null if it
            // cannot. An unknown definition gives typeof(object) instead.
            return Type.GetType(type);
        }
        else
        {
            return Type.GetType("System.Object");
        }
    }
}
