using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The narrow column of the paytable
/// </summary>
public class PaytablePaylineDisplay : MonoBehaviour {

	/// <summary>
	/// Number of rows in the grid; SetPayline clones Row0 this many times minus one.
	/// </summary>
	public int rowsInPaylines;
	public int columnsInPaylines = 5;
	public tk2dTextMesh  PaylineNumber;
	public Color activeColor; //the chips that make up the payline
	public Color inactiveColor;
	private GameObject Rows;

	/// <summary>
	/// paylineControl gives, per column, the row index of the active square, so it needs at least
	/// columnsInPaylines items.
	/// </summary>
	public void SetPayline(int paylineNumber, List<int> paylineControl)
	{
		// Centres the grid vertically: with 3 rows at 105 units apart, the block starts at -105 so
		// rows sit at -105, 0 and 105.
		Rows = transform.Find("Rows").gameObject;
		Rows.transform.localPosition = new Vector3(0, -(105f*(rowsInPaylines-1))/2f, 0);
		// Starts at 1 because Row0 already exists and is the template; calling this twice adds
		// duplicate RowN children.
		for(int i=1; i<rowsInPaylines; i++)
		{
			GameObject payline = GameObject.Instantiate(Rows.transform.Find("Row0").gameObject);
			payline.name = "Row" + i;
			payline.transform.parent = Rows.transform;
			payline.transform.localScale = Vector3.one;
			payline.transform.localPosition = new Vector3(0, 105f*i, 0);
		}
		// Calculate and assign the payline number
		tk2dTextMeshUtils.SetText(PaylineNumber, paylineNumber.ToString());
		
		// Turn on the appropriate sprites to display the payline
		for (int row = 0; row < rowsInPaylines; row++)
		{
			for(int column = 0; column < columnsInPaylines; column++)
			{
				if(paylineControl[column] == row)
				{
					// Row index is flipped so row 0 of the payline lights the top child, which has
					// the largest local y.
					Rows.transform.Find("Row"+(rowsInPaylines-row-1)).Find("Square" + column).gameObject.GetComponent<tk2dSprite>().color = activeColor;	
				}
				else 
				{
					Rows.transform.Find("Row"+(rowsInPaylines-row-1)).Find("Square" + column).gameObject.GetComponent<tk2dSprite>().color = inactiveColor;	
				}
			}
		}
	}
}
