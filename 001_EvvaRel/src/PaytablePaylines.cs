using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A master script to load the paytable with payline narrow columns
/// </summary>
public class PaytablePaylines : MonoBehaviour {

	public int startingPayline;
	public float PAYLINE_SPACING_X = 300f;
	public float PAYLINE_SPACING_Y = 150f;
	private PaytablePaylineDisplay[] paylines;

	/// <summary>
	/// Do the calculation needed to construct a view
	/// </summary>
	public void Build()
	{
		StartCoroutine(BuildPaylines());
	}

	/// <summary>
	/// Loads the prefab and lays out one page of payline columns starting at startingPayline.
	/// </summary>
	private IEnumerator BuildPaylines()
	{
		IPaylineDisplayConfig config = GameManager.GetInstance().GetMetaData().GetPaylineDisplayConfig();
		// Sized for every payline, though only one page of them is filled.
		paylines = new PaytablePaylineDisplay[GameManager.GetInstance().GetMetaData().GetSlotPaylines().Count];
		//Load PaylineDisplay prefab then execute the lambda
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/Paytable/PaylineDisplay",
		    (prefab) =>
		    {
				// Build the column rows by calculating whether this is the first page or not
		        int remainingPaylines = config.totalPaylines - startingPayline;
				// The last page may be partial: with 25 total, 20 per page and start 20, five are
				// built.
				int paylinesToBuild = remainingPaylines > config.paylinesPerPage
					? config.paylinesPerPage
					: remainingPaylines;
				
				for (int i = 0; i < paylinesToBuild; i++){
					// Lays out six per column: i/6 picks the column offset from -3, i%6 the row,
					// centred on 1.5 so rows run from +225 to -525 at the default spacing.
					Vector3 pos = Vector3.right*((float)(i/6)-3) *PAYLINE_SPACING_X-
								  Vector3.up   *(float)((i%6)-1.5f)*PAYLINE_SPACING_Y+
								  Vector3.forward*(-1);
					paylines[i] = Instantiate(prefab).GetComponent<PaytablePaylineDisplay>();
					paylines[i].rowsInPaylines = config.rows;
					paylines[i].columnsInPaylines = config.columns;
					paylines[i].transform.parent = transform;
					paylines[i].transform.localPosition = pos;
					paylines[i].transform.localScale = Vector3.one * 0.3f;
						
					// Display numbers are 1-based while the slot payline list is 0-based.
					paylines[i].SetPayline(startingPayline+i+1,
						GameManager.GetInstance().GetMetaData().GetSlotPaylines()[startingPayline+i]);
				}
		    }
		);
	}

}
