using UnityEngine;

/// <summary>
/// Data object for loading in gameobjects for the area behind a slider.
/// </summary>
public class SliderAreaGameObjectData
{
    private string m_bundleName;
    private string m_assetPath;
    private NinePointAnchor.Location m_objectPositionLocation = NinePointAnchor.Location.MiddleCenter;

    /// <summary>
    /// Create object
    /// </summary>
    public SliderAreaGameObjectData(string bundleName = null, string assetPath = null, NinePointAnchor.Location objectPositionLocation = NinePointAnchor.Location.MiddleCenter)
    {
        m_bundleName = bundleName;
        m_assetPath = assetPath;
        m_objectPositionLocation = objectPositionLocation;
    }

    #region Properties
    public string BundleName { get { return m_bundleName; } }
    public string AssetPath { get { return m_assetPath; } }
    public NinePointAnchor.Location ObjectPositionLocation { get { return m_objectPositionLocation; } }
    #endregion


}
