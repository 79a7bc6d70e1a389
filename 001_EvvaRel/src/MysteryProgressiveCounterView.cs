/*
 * Drives an on-screen jackpot counter that ticks toward a balance kept by a JackpotDataWrapper.
 * Initialize stores the data model, hides the object's own mesh and can spawn an effect prefab
 * under the card's top-level object. SetJackpotInfoData then sets the tick rate and bounds and
 * arms Update. From then on, every frame asks the model for the next display value and writes it
 * formatted to the text mesh. On destroy, the last shown value and the model are sent out through
 * a static event.
 */
using System;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using UnityEngine;

public class MysteryProgressiveCounterView : MonoBehaviour
{
	/// <summary>
	/// Both static events start with an empty delegate, so raising them with no subscribers does
	/// not throw.
	/// </summary>
	public static event Action<long, JackpotDataWrapper> OnProgressiveCounterDestroyed = delegate(long cachedValue, JackpotDataWrapper dataModel) { };
	public static event Action<MysteryProgressiveCounterView> OnProgressiveCounterInit = delegate { };

	[SerializeField]
	tk2dTextMesh progressiveCounterText;

	[SerializeField]
	GameObject mysteryProgressiveCounter;

	[SerializeField]
	GameObject counterVFXGameObject;

	/// <summary>
	/// Set only by SetJackpotInfoData; until then Update does nothing.
	/// </summary>
	bool initialized = false;
	decimal counterChangeRate;
	/// <summary>
	/// Last value drawn by Update; OnDestroy hands it to listeners, and it stays 0 if Update never
	/// ran.
	/// </summary>
	long cachedProgressiveValue = 0;

	public bool EffectsActive
	{
		// EffectsActive reads and toggles whatever object counterVFXGameObject points at, which
		// Initialize replaces with a spawned effect.
		get { return counterVFXGameObject.activeSelf; }
		set { counterVFXGameObject.SetActive(value); }
	}

	protected JackpotDataWrapper progressiveData;

	void Update()
	{
		if (initialized)
		{
			// Unscaled delta time keeps the counter moving even when Time.timeScale is 0 or
			// slowed.
			cachedProgressiveValue = progressiveData.UpdateDisplayBalance(Time.unscaledDeltaTime, counterChangeRate);
			tk2dTextMeshUtils.SetText(progressiveCounterText, Util.FormatNumber(cachedProgressiveValue).ToString());
		}
	}

	protected virtual void OnDestroy()
	{
		OnProgressiveCounterDestroyed(cachedProgressiveValue, progressiveData);
	}

	public virtual void Initialize(JackpotDataWrapper dataModel, GameObject effectPrefab = null)
	{
		if (dataModel != null)
		{
			progressiveData = dataModel;
		}

		// Only the MeshRenderer on this object is hidden; the text mesh field and the effect
		// object are shown separately.
		gameObject.GetComponent<MeshRenderer>().enabled = false;

		if (effectPrefab != null)
		{
			// The spawned instance replaces the serialized reference, so the later activation and
			// EffectsActive both act on the new object.
			mysteryProgressiveCounter = Instantiate(effectPrefab);
			GameObject cardTopLevel = GetCardTopLevelParent();
			if (cardTopLevel != null)
			{
				mysteryProgressiveCounter.transform.SetParent(cardTopLevel.transform,false);
			}
			if (mysteryProgressiveCounter != null)
			{
				// Placed at the parent's local origin, pulled 400 units toward negative z; if no
				// card parent was found, this is in world space.
				mysteryProgressiveCounter.transform.localPosition = new Vector3(0f, 0f, -400f);
				counterVFXGameObject = mysteryProgressiveCounter;
			}
		}

		if (mysteryProgressiveCounter != null && !mysteryProgressiveCounter.activeInHierarchy)
		{
			mysteryProgressiveCounter.SetActive(true);
		}

		if (OnProgressiveCounterInit != null) OnProgressiveCounterInit(this);
	}

	public void SetJackpotInfoData(decimal boundHigherPercentage, decimal boundLowerPercentage, decimal counterChangeRate)
	{
		this.counterChangeRate = counterChangeRate;
		if (this.progressiveData != null)
		{
			this.progressiveData.SetBalanceUpdateBounds(boundLowerPercentage, boundHigherPercentage);
		}

		this.initialized = true;
	}

	/// <summary>
	/// Returns this object's great-grandparent (parent, then its parent, then its parent), logging
	/// and returning null when any level is missing.
	/// </summary>
	GameObject GetCardTopLevelParent()
	{
		try
		{
			// The last term uses Unity's implicit bool conversion on Transform, which is false for
			// a missing or destroyed object.
			bool childReferenceValid = transform != null && transform.parent != null && transform.parent.parent != null && transform.parent.parent.parent;
			if (childReferenceValid)
			{
				GameObject topLevelGameObject = transform.parent.gameObject;
				GameObject gameGroup = topLevelGameObject.transform.parent.gameObject;
				GameObject cardGameObject = gameGroup.transform.parent.gameObject;

				if (cardGameObject != null)
				{
					return cardGameObject;
				}
				else
				{
					PSLog.LogError(String.Format("TOP LEVEL OBJECT ROOT IS INVALID"), true, false);
					return null;
				}
			}
			else
			{
				PSLog.LogError(String.Format("TOP LEVEL OBJECT ROOT IS INVALID"), true, false);
				return null;
			}
		}
		catch (Exception)
		{
			PSLog.LogWarning("There is a null reference GetCardTopLevelParent() is hitting, falling back to return null", false, false);
			return null;
		}
	}
}
