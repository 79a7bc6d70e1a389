/*
 * Stress-tests asset bundle loading by cycling through named views, each mapped to a list of
 * bundle names. Both test coroutines follow the same path: unload every bundle, poll
 * LoadBundleIfRequired until the view's bundles report ready, turn each bundle's file list into
 * ResourceTestFile entries, then load each entry through coLoadTestFile, which picks the asset
 * type from the file extension. The standard test visits all ten views once and loads every file
 * in each bundle. The long-running test instead picks a random view on every pass and loads a
 * random selection of files, with repeats. Progress is written to Console with a running load
 * count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;
using DorveRo.Network;

public class AssetBundleTester : Manager {
    private static AssetBundleTester instance;
    /// <summary>
    /// Splits one entry of a bundle's file list into base name and extension, keeping BundleName so
    /// coLoadTestFile knows which bundle to read from.
    /// </summary>
    private class ResourceTestFile {
        public string FullFileName;
        public string FileName;
        public string FileExt;
        public string BundleName;

        public ResourceTestFile(string bundleName, string fullFileName) {
            FullFileName = fullFileName;
            BundleName = bundleName;
            FileName = string.Empty;
            // Everything before the last dot is rejoined with dots as FileName, and the last piece
            // becomes FileExt: "ui.panel.prefab" gives FileName "ui.panel" and FileExt "prefab". A
            // name with no dot yields an empty FileName and the whole name as FileExt.
            string[] parts = fullFileName.Split('.');
            for (int i=0; i<parts.Length-1; ++i) {
                FileName += parts[i];
                if (i != parts.Length-2) {
                    FileName += ".";
                }
            }

            FileExt = parts[parts.Length - 1];
        }
    }

    public static AssetBundleTester GetInstance() {
        // The static field is passed by ref so the Manager helper can assign the cached instance.
        return GetInstance<AssetBundleTester>(ref instance);
    }

    /// <summary>
    /// Yielding on the nested coroutine lets a caller's coroutine resume only after the whole
    /// standard test has finished.
    /// </summary>
    public IEnumerator StartResourceLoadTest() {
        yield return StartCoroutine(coResourceLoadTest());
    }

    public IEnumerator StartLongRunningResourceLoadTest() {
        yield return StartCoroutine(coLongRunningResourceLoadTest());
    }

    private IEnumerator coResourceLoadTest() {
        // Defers the start by one frame, before any logging or unloading happens.
        yield return null;
        Console.WriteLine("[ResourceLoadTest] - " + "Starting Standard Resource Load test");

        // Maps each view name to the bundles that view needs. The ten names are distinct, so Add
        // never meets a duplicate key.
        Dictionary<string, List<string>> viewToBundlesDict = new Dictionary<string, List<string>>();

        int limit = 10;
        for (int i=0; i<limit; ++i) {
            List<string> bundleNames = new List<string>();
            string targetViewName = string.Empty;
            // Case 9 and default share a body, so any i outside 0–8 maps to the main-only view;
            // with limit 10 that is only i = 9.
            switch(i) {
                case 0:
                    bundleNames.Add( "main" );
                    targetViewName = "Main/Store View";
                    break;
                case 1:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "dailybonus" );
                    targetViewName = "Daily Bonus View";
                    break;
                case 2:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "excalibur" );
                    targetViewName = "Excalibur Slot View";
                    break;
                case 3:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "frontier" );
                    targetViewName = "Frontier Slot View";
                    break;
                case 4:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "luxor" );
                    targetViewName = "Luxor Slot View";
                    break;
                case 5:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "mirage" );
                    targetViewName = "Mirage Slot View";
                    break;
                case 6:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "melribex" );
                    targetViewName = "Ny Ny Slot View";
                    break;
                case 7:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "piratescove" );
                    targetViewName = "Pirates Cove Slot View";
                    break;
                case 8:
                    bundleNames.Add( "strip" );
                    targetViewName = "Strip View";
                    break;
                case 9:
                default:
                    bundleNames.Add( "main" );
                    targetViewName = "Main Only View";
                    break;
            }

            viewToBundlesDict.Add(targetViewName, bundleNames);
        }

        int totalLoads = 0;

        // Warn user that we are unloading all bundles
        foreach (KeyValuePair<string, List<string>> viewBundlesPair in viewToBundlesDict) {
            // Unloading at the top of each pass makes every view load its bundles from an unloaded
            // state instead of carrying over bundles from the previous view.
            Console.WriteLine("[ResourceLoadTest] - " + "Unloading all bundles");
            AssetBundleManager.UnloadAllBundles(); // This will also unload the main bundle

            Console.WriteLine("[ResourceLoadTest] - " + "Loading bundles for view[" + viewBundlesPair.Key + "]");
            List<string> bundleNames = viewBundlesPair.Value;
            bool allBundlesLoaded = true;
            // A true return from LoadBundleIfRequired is treated as not ready yet, and the pass
            // repeats every 0.05 s until one pass sees false for every listed bundle.
            // allBundlesLoaded must be reset to true at the start of each pass, or one earlier
            // not-ready result would keep the loop running forever.
            do {
                allBundlesLoaded = true;
                foreach (string bundle in bundleNames) { // Make sure the appropriate bundles are loaded
                    if (AssetBundleManager.LoadBundleIfRequired(bundle, false, false)) {
                        allBundlesLoaded = false;
                    }
                }

                if (!allBundlesLoaded) {
                    yield return new WaitForSeconds(0.05f);
                }
            } while (!allBundlesLoaded);

            // Loads run one at a time, because each coLoadTestFile must finish before the next
            // file starts. Bundles are walked in list order, so for every view except Strip View
            // the main bundle's files come first.
            foreach (string bundle in bundleNames) { // Grab list of files in all listed bundles
                List<ResourceTestFile> fileList = GetAssetListFromBundle(bundle);
                foreach (ResourceTestFile fileInfo in fileList) {
                    totalLoads++;
                    Console.WriteLine( "[ResourceLoadTest] - " + "totalLoads[" + totalLoads + "] currentView[" + viewBundlesPair.Key + "] currentBundle[" + fileInfo.BundleName + "] asset[" + fileInfo.FileName + "]" );
                    yield return StartCoroutine(coLoadTestFile(fileInfo));
                }
            }
        }
    }

    private IEnumerator coLoadTestFile(ResourceTestFile fileInfo) {
        // The extension picks the type argument: shader, anim, mp3 and mat map to Shader,
        // AnimationClip, AudioClip and Material, and any other extension is loaded as GameObject.
        // The callback only logs and does not keep the loaded object.
        switch(fileInfo.FileExt) {
            case "shader":
                yield return AssetBundleManager.GetAssetFromBundle<Shader>( fileInfo.BundleName, fileInfo.FileName, (shader) => {
                    Console.WriteLine( "[ResourceLoadTest] - " + "Successfully loaded asset[" + fileInfo.FileName + "]" );
                }, false, false, false, true);
                break;
            case "anim":
                yield return AssetBundleManager.GetAssetFromBundle<AnimationClip>( fileInfo.BundleName, fileInfo.FileName, (clip) => {
                    Console.WriteLine( "[ResourceLoadTest] - " + "Successfully loaded asset[" + fileInfo.FileName + "]" );
                }, false, false, false, true);
                break;
            case "mp3":
                yield return AssetBundleManager.GetAssetFromBundle<AudioClip>( fileInfo.BundleName, fileInfo.FileName, (clip) => {
                    Console.WriteLine( "[ResourceLoadTest] - " + "Successfully loaded asset[" + fileInfo.FileName + "]" );
                }, false, false, false, true);
                break;
            case "mat":
                yield return AssetBundleManager.GetAssetFromBundle<Material>( fileInfo.BundleName, fileInfo.FileName, (mat) => {
                    Console.WriteLine( "[ResourceLoadTest] - " + "Successfully loaded asset[" + fileInfo.FileName + "]" );
                }, false, false, false, true);
                break;
            default:
                yield return AssetBundleManager.GetAssetFromBundle<GameObject>( fileInfo.BundleName, fileInfo.FileName, (prefab) => {
                    Console.WriteLine( "[ResourceLoadTest] - " + "Successfully loaded asset[" + fileInfo.FileName + "]" );
                }, false, false, false, true);
                break;
        }
    }

    /// <summary>
    /// Has no exit. Each pass picks a view at random, reloads its bundles from an unloaded state
    /// and loads 40 to 500 randomly drawn files per bundle, so the coroutine only ends when it is
    /// stopped from outside.
    /// </summary>
    private IEnumerator coLongRunningResourceLoadTest() {
        yield return null;
        Console.WriteLine("[ResourceLoadTest] - " + "Starting Long Running Resource Loader test");

        // The list is reused across passes and cleared before each new view is chosen.
        List<string> bundleNames = new List<string>();

        int totalLoads = 0;

        while (true) {
            // Warn user that we are unloading all bundles
            Console.WriteLine("[ResourceLoadTest] - " + "Unloading all bundles");
            AssetBundleManager.UnloadAllBundles(); // This will also unload the main bundle

            // A fresh generator is made each pass, and it also drives the file-list length below.
            Random randomGen = new Random();
            bundleNames.Clear();

            // Next(0, 10) returns 0 to 9, so all ten cases are reachable. In this test, case 0
            // needs both main and store.
            int nextTestArea = randomGen.Next(0, 10);

            string targetViewName;
            switch(nextTestArea) {
                case 0:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "store" );
                    targetViewName = "Main/Store View";
                    break;
                case 1:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "dailybonus" );
                    targetViewName = "Daily Bonus View";
                    break;
                case 2:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "excalibur" );
                    targetViewName = "Excalibur Slot View";
                    break;
                case 3:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "frontier" );
                    targetViewName = "Frontier Slot View";
                    break;
                case 4:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "luxor" );
                    targetViewName = "Luxor Slot View";
                    break;
                case 5:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "mirage" );
                    targetViewName = "Mirage Slot View";
                    break;
                case 6:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "melribex" );
                    targetViewName = "Ny Ny Slot View";
                    break;
                case 7:
                    bundleNames.Add( "main" );
                    bundleNames.Add( "piratescove" );
                    targetViewName = "Pirates Cove Slot View";
                    break;
                case 8:
                    bundleNames.Add( "strip" );
                    targetViewName = "Strip View";
                    break;
                case 9:
                default:
                    bundleNames.Add( "main" );
                    targetViewName = "Main Only View";
                    break;
            }

            Console.WriteLine("[ResourceLoadTest] - " + "Loading bundles for view[" + targetViewName + "]");
            
            bool allBundlesLoaded = true;
            do {
                allBundlesLoaded = true;
                foreach (string bundle in bundleNames) { // Make sure the appropriate bundles are loaded
                    if (AssetBundleManager.LoadBundleIfRequired(bundle, false, false)) {
                        allBundlesLoaded = false;
                    }
                }

                if (!allBundlesLoaded) {
                    yield return new WaitForSeconds(0.05f);
                }
            } while (!allBundlesLoaded);

            // The upper bound of Next is exclusive, so the length requested per bundle is 40 to
            // 500.
            int returnListLength = randomGen.Next(40, 501);
            List<ResourceTestFile> orderedFileList = GetRandomizedFileListFromBundles(bundleNames, returnListLength); // Grab list of files in all listed bundles

            // Counts loads within the current view and is reset each pass, while totalLoads keeps
            // growing across passes.
            int totalLoadsOnBundle = 0;
            foreach (ResourceTestFile fileInfo in orderedFileList) {
                totalLoadsOnBundle++;
                totalLoads++;
                Console.WriteLine( "[ResourceLoadTest] - " + "totalLoads[" + totalLoads + "] currentViewLoads[" + targetViewName + "] currentBundleLoads[" + totalLoadsOnBundle  + "] asset[" + fileInfo.FileName + "]" );
                yield return StartCoroutine(coLoadTestFile(fileInfo));
            }
        }
    }

    /// <summary>
    /// Draws fileListLength entries with replacement from each bundle separately and appends them
    /// bundle by bundle, so the result is grouped by bundle and not interleaved. Bundles with a
    /// null or empty file list add nothing, so the length is fileListLength times the number of
    /// non-empty bundles: with 100, and both main and luxor listing files, 200 entries come back.
    /// </summary>
    private List<ResourceTestFile> GetRandomizedFileListFromBundles(List<string> bundles, int fileListLength) {
        List<ResourceTestFile> orderedFileList = new List<ResourceTestFile>();

        foreach (string bundleName in bundles) {
            List<object> assetList = AssetBundleManager.GetInstance().GetFilesInBundle(bundleName);
            if (assetList != null && assetList.Count > 0) {
                List<ResourceTestFile> fileList = new List<ResourceTestFile>();
                foreach (object file in assetList) {
                    fileList.Add(new ResourceTestFile(bundleName, file.ToString()));
                }

                Random assetRandomGen = new Random();
                for (int i=0; i<fileListLength; ++i) {
                    // Next(0, Count) returns 0 to Count - 1, which is always a valid index because
                    // the empty case was excluded above.
                    orderedFileList.Add(fileList[assetRandomGen.Next(0, fileList.Count)]);
                }
            }
        }

        return orderedFileList;
    }

    /// <summary>
    /// Returns every file of the bundle exactly once, in the order the manager lists them; a null
    /// list gives an empty result.
    /// </summary>
    private List<ResourceTestFile> GetAssetListFromBundle(string bundleName) {
        List<ResourceTestFile> fileList = new List<ResourceTestFile>();
        List<object> assetList = AssetBundleManager.GetInstance().GetFilesInBundle(bundleName);
        if (assetList != null) {
            foreach (object file in assetList) {
                fileList.Add(new ResourceTestFile(bundleName, file.ToString()));
            }
        }

        return fileList;
    }

    /// <summary>
    /// Shuffles in place by walking from the end and swapping each position with a random index at
    /// or below it. For [a, b, c], length first becomes 2 and slot 2 swaps with slot 0, 1 or 2;
    /// then length becomes 1 and slot 1 swaps with slot 0 or 1. Lists of 0 or 1 items are left
    /// unchanged.
    /// </summary>
    static void RandomizeList<T>( List<T> list ) {
        Random randomGen = new Random();

        int length = list.Count;
        while (length > 1) {
            length--;
            int swapIndex = randomGen.Next( length + 1 );
            T tempVal = list[swapIndex];
            list[swapIndex] = list[length];
            list[length] = tempVal;
        }
    }
}
