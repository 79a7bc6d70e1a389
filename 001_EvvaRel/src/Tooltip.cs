using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A small text bubble over a button or card. Create loads the tooltip prefab from the main
/// bundle and places it under its parent, hidden. Show puts text in it (moved sideways by
/// xOffset) for duration seconds, then hides it and calls onDone; Hide takes it away at once.
/// </summary>
public class Tooltip : MonoBehaviour
{
	public const string PREFAB_PATH = "prefabs/Widgets/Tooltip";

	public GameObject background;
	public tk2dTextMesh text;

	public bool showing { get; private set; }

	private Vector3 restPosition;
	private Coroutine hideRoutine;

	public static void Create(GameObject parent, Vector3 offset, Action<Tooltip> onCreated)
	{
		AssetBundleManager.GetAssetFromBundle<GameObject>("main", PREFAB_PATH, delegate(GameObject prefab)
		{
			if (parent == null)
			{
				return;
			}
			GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("Tooltip");
			go.transform.parent = parent.transform;
			go.transform.localPosition = offset;
			go.transform.localScale = Vector3.one;
			Tooltip tooltip = go.GetComponent<Tooltip>();
			if (tooltip == null)
			{
				tooltip = go.AddComponent<Tooltip>();
			}
			tooltip.Setup();
			if (onCreated != null)
			{
				onCreated(tooltip);
			}
		});
	}

	private void Setup()
	{
		if (background == null)
		{
			Transform child = transform.Find("Background");
			background = child != null ? child.gameObject : null;
		}
		if (text == null)
		{
			text = GetComponentInChildren<tk2dTextMesh>();
		}
		restPosition = transform.localPosition;
		showing = false;
		gameObject.SetActive(false);
	}

	public void SetText(string message)
	{
		if (text != null)
		{
			tk2dTextMeshUtils.SetText(text, message);
		}
	}

	public void Show(string message, float xOffset, float duration = 2f, Action onDone = null)
	{
		SetText(message);
		transform.localPosition = restPosition + new Vector3(xOffset, 0f, 0f);
		gameObject.SetActive(true);
		showing = true;
		if (hideRoutine != null)
		{
			StopCoroutine(hideRoutine);
		}
		hideRoutine = StartCoroutine(HideAfter(duration, onDone));
	}

	public void Hide(bool immediate)
	{
		if (hideRoutine != null)
		{
			StopCoroutine(hideRoutine);
			hideRoutine = null;
		}
		showing = false;
		gameObject.SetActive(false);
	}

	private IEnumerator HideAfter(float duration, Action onDone)
	{
		yield return new WaitForSeconds(duration);
		hideRoutine = null;
		Hide(true);
		if (onDone != null)
		{
			onDone();
		}
	}
}
