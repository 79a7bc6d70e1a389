/*
 * Loads frame pieces from the game's asset bundle. Each piece is created through the view's
 * InstantiateAndAnchorPrefab at middle center and then moved to a fixed local position.
 * createFullFrame adds four pieces, and createFrameWithoutTop adds the same pieces except the top.
 * Each piece is placed inside its own load callback, so the fields hold objects only after those
 * callbacks run.
 */
using UnityEngine;

class MirageFrameFactory
{
    private GameObject leftFrame;
    private GameObject rightFrame;
    private GameObject mistStrip;

    /// <summary>
    /// View whose InstantiateAndAnchorPrefab creates every piece, set once in the constructor.
    /// </summary>
    private ViewController view;

    public MirageFrameFactory(ViewController view)
    {
        this.view = view;
    }

    public void createFullFrame()
    {
       setupFrameLeft();
       setupFrameRight();
       setupFrameTop();
       setupFrameBottom();
    }

    public void createFrameWithoutTop()
    {
        setupFrameLeft();
        setupFrameRight();
        setupFrameBottom();
    }

    private void setupFrameLeft()
    {
        // The side and top pieces use local z 2, while the bottom mist strip uses z 1.
        AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(_names.Mirage), "Prefabs/Slots/MPF/FrameLeft",
            (prefab) =>
            {
                leftFrame = view.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter);
                leftFrame.transform.localPosition = new Vector3(-833, 405, 2);
            }
            , false, false, false);
    }

    private void setupFrameRight()
    {
        AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(_names.Mirage), "Prefabs/Slots/MPF/FrameRight",
            (prefab) =>
            {
                rightFrame = view.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter);
                rightFrame.transform.localPosition = new Vector3(834, 401, 2);
            }
            , false, false, false);
    }

    private void setupFrameTop()
    {
        AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(_names.Mirage), "Prefabs/Slots/MPF/FrameTop",
            (prefab) =>
            {
                rightFrame = view.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter);
                rightFrame.transform.localPosition = new Vector3(-112, 635, 2);
            }
            , false, false, false);
    }

    private void setupFrameBottom()
    {
        // The bottom piece is the mist strip prefab, placed just below the top piece's height.
        AssetBundleManager.GetAssetFromBundle<GameObject>(ConfigManager.Config.GetBundleForGame(_names.Mirage), "Prefabs/Slots/MPF/MistStrip",
            (prefab) =>
            {
                mistStrip = view.InstantiateAndAnchorPrefab(prefab, NinePointAnchor.Location.MiddleCenter);
                mistStrip.transform.localPosition = new Vector3(113, 542, 1);
            }
            , false, false, false);
    }

}
