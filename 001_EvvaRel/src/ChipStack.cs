/*
 * Builds a stack of chip prefabs one at a time, at random intervals of 0.05 to 0.1 s, once the
 * prefab has loaded. Each chip gets a ChipFall that drops it from above the screen onto its own
 * slot, with slots 60 units apart below the stack's origin.
 */
using UnityEngine;

public class ChipStack : MonoBehaviour 
{
	private const float CHIP_EDGE_HEIGHT = 60;
	private const float CHIP_X_DELTA = 8f;
	private const float CHIP_DELAY_MIN = 0.05f;
	private const float CHIP_DELAY_MAX = 0.1f;

    public bool activateOnAwake = true;
	
	private Vector2 scaledResolution;
	
	private GameObject chipPrefab;
	private int numChips;
	private int chipsCreated;
	private float chipHeight;
	private float chipDelay;
	private float timeAccum;
	private bool isActivated;

	private void Awake()
	{
		isActivated = activateOnAwake;
		chipsCreated = 0;
		timeAccum = 0f;
	
		scaledResolution = CameraUtils.GetScaledResolution();

        // The count covers half the scaled screen height plus the stack's local y, plus one chip;
        // a scaled height of 1136 at local y 0 gives ceil(568 / 60) + 1 = 11.
        numChips = Mathf.CeilToInt((scaledResolution.y / 2f + transform.localPosition.y) / CHIP_EDGE_HEIGHT) + 1;
		
		chipDelay = UnityEngine.Random.Range(CHIP_DELAY_MIN, CHIP_DELAY_MAX);
		
		gameObject.layer = LayerMask.NameToLayer("Dialog");
	}

	private void Update()
	{
		if(isActivated && chipsCreated < numChips)
		{
			timeAccum += TimeManager.GetInstance().DeltaTime;
			
			if(timeAccum > chipDelay)
			{
				// The count goes up only once the prefab is loaded, so chips due before loading
				// wait for it.
				if(chipPrefab != null)
				{
					chipsCreated += 1;
				
					GameObject chip = Instantiate(chipPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);

					Util.SetLayerRecursively(chip, gameObject.layer);
				
					chip.transform.parent = transform;
				
					ChipFall chipFall = chip.AddComponent<ChipFall>();
					// The first chip lands lowest, (numChips - 1) * 60 below the origin, and the
					// last lands at 0; the small z step keeps chips from sharing a depth.
					chipFall.targetPosition = new Vector3(UnityEngine.Random.Range(-CHIP_X_DELTA, CHIP_X_DELTA), -((numChips - chipsCreated) * CHIP_EDGE_HEIGHT), -(chipsCreated * 0.001f));

					chip.transform.localPosition = chipFall.targetPosition + new Vector3(0f, scaledResolution.y + chipHeight, 0f);

					timeAccum = 0f;
					chipDelay = UnityEngine.Random.Range(CHIP_DELAY_MIN, CHIP_DELAY_MAX);
				}
			}
		}
	}

	public void Activate(bool activate)
	{
		// The prefab loads asynchronously and isActivated is set only in the callback, so
		// Activate(false) still loads the prefab but keeps the stack idle.
		AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Widgets/Chip", (prefab) =>
		{
			chipPrefab = prefab;
			var sprite = chipPrefab.GetComponent<tk2dSprite>();
			chipHeight = sprite.GetBounds().size.y;
			this.isActivated = activate;
		});
	}

}
