/// <summary>
/// Progressive game data with effect prefabs, empty array by default.
/// </summary>
public class ProgressiveMysteryGameData : ProgressiveGameData
{
    public UnityEngine.GameObject[] EffectPrefabs = new UnityEngine.GameObject[0];
}
