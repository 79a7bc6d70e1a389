using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a prefab from an asset bundle and puts one inactive copy of it, named
/// ClonedGameObjectName, under this object (a prefab that holds another one this way). Whoever
/// needs the copy shows it through InstantiatedObject.
/// </summary>
public class NestedPrefabLoader : MonoBehaviour
{
	public string BundleName = "main";
	public string PrefabPath;
	public string ClonedGameObjectName;

	public GameObject InstantiatedObject { get; private set; }

	IEnumerator Start()
	{
		if (string.IsNullOrEmpty(PrefabPath))
		{
			yield break;
		}
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(BundleName, PrefabPath, (GameObject prefab) =>
		{
			if (prefab != null && this != null)
			{
				InstantiatedObject = Instantiate(prefab);
				InstantiatedObject.name = ClonedGameObjectName;
				InstantiatedObject.transform.parent = transform;
				InstantiatedObject.transform.localPosition = Vector3.zero;
				InstantiatedObject.SetActive(false);
			}
		});
	}
}
