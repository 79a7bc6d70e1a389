/*
 * Holds one vertical column of chip sprites. coCreateChips loads the chip prefab from the "main"
 * bundle and, inside the load callback, builds the column and records each chip in Chips. Start
 * builds ChipCount chips only if the list is still empty. ChipPileController also calls
 * coCreateChips directly with its own count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChipStackController : MonoBehaviour
{
    public List<GameObject> Chips { get; private set; }

    private GameObject chipPrefab;

    public int ChipCount;
    public float ChipSpacing = 13f;
    public float ChipScale = .2f;

    private const float FLYOFF_PAUSE_DELAY = .5f;
    private const float FLYOFF_CHIP_DELAY_BASE = .9f;
    private const float FLYOFF_CHIP_DELAY_FACTOR = .3f;

    #region Mono functions
    private void Awake()     
    {
        Chips = new List<GameObject>();
    }

    private void Start()
    {
        if (Chips.Count == 0)
        {
            StartCoroutine(coCreateChips(ChipCount));
        }
    }

    #endregion

    public IEnumerator coCreateChips(int quantity)
    {
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/Widgets/Chip",
            prefab =>
            {
                chipPrefab = prefab;
                ChipCount = quantity;
                // Chips are made from the top down. With ChipCount 3, the chips sit at y 26, 13
                // and 0 with z -1.97, -0.97 and 0.03, so higher chips get a lower z. Chips holds
                // them top first.
                for (int i = ChipCount - 1; i >= 0; --i)
                {
                    GameObject newChip = Instantiate(chipPrefab, new Vector3(0, 0, 0), Quaternion.identity);
                    newChip.transform.parent = transform;
                    newChip.transform.localPosition = Vector3.zero;
                    newChip.GetComponent<tk2dSprite>().scale = new Vector3(ChipScale, ChipScale, ChipScale);
                    newChip.transform.localScale = Vector3.one;
                    newChip.layer = gameObject.layer;
                    newChip.transform.localPosition = new Vector3(0, i * ChipSpacing, newChip.transform.localPosition.z + ((0.01f * ChipCount) - i));
                    Chips.Add(newChip);
                }
            });        
    }
}
