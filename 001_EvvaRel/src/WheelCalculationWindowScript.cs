/*
 * Shows the slots that flown wedges fill and rolls a number up to the collected total.
 * coTryAddToTotal either sets the total or adds a wedge's parsed text, waits two seconds and calls
 * ShowTotal. Update then counts currentValue up to totalWinning until the two are equal.
 * NumOfWedgesHaveBeenShown is advanced by each WedgeEffectScript to choose its slot.
 */
using System;
using UnityEngine;

public class WheelCalculationWindowScript : MonoBehaviour
{
	protected long totalWinning;

	protected long currentValue;

	protected bool isRollingUp;

	protected long rollUpStep = 1L;

	protected float rollUpSpeed = 40f;

	public float XOffset;

	public tk2dTextMesh NumberText;

	public tk2dTextMesh TotalText;

	public GameObject[] Wedges;

	public GameObject MovingRoot;

	public int NumOfWedgesHaveBeenShown;

	protected void Start()
	{
		Vector3 pos = base.transform.position;
		base.transform.position = new Vector3(ViewManager.GetInstance().dialogAnchor.transform.position.x + this.XOffset, pos.y, pos.z);
	}

	// Update is called once per frame
	protected void Update()
	{
		if (this.isRollingUp)
		{
			// For example, a step of 100 in a 0.016 s frame at speed 40 advances 64. The increase
			// is never less than 1.
			long deltaStep = (long)(this.rollUpStep * Time.deltaTime * this.rollUpSpeed);
			if (deltaStep < 1L)
			{
				deltaStep = 1L;
			}
			this.currentValue += deltaStep;
			if (this.currentValue > this.totalWinning)
			{
				this.currentValue = this.totalWinning;
			}
			// Intermediate values show no decimals. The final value, shown once the count reaches
			// the total, shows two.
			if (this.currentValue > 0L)
			{
				tk2dTextMeshUtils.SetText(this.NumberText, NumberFormatter.FormatNumber(this.currentValue, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 0));
			}
			if (this.currentValue == this.totalWinning)
			{
				tk2dTextMeshUtils.SetText(this.NumberText, NumberFormatter.FormatNumber(this.currentValue, NumberFormatter.FORMATTING.SHORT_TWO_ZEROS, 2));
				this.isRollingUp = false;
			}
		}
	}

	public System.Collections.IEnumerator coTryAddToTotal(long textVal)
	{
		if (this.totalWinning != textVal)
		{
			this.totalWinning = textVal;
		}
		yield return new WaitForSeconds(2f);
		this.ShowTotal();
		yield break;
	}

	/// <summary>
	/// "2.5K" gives 2500 and "3M" gives 3000000. Text that fails to parse counts as 0, with or
	/// without a suffix. Only the first matching suffix, M before K, is handled.
	/// </summary>
	private long tryConvertFormattedNumber(string numberText)
	{
		double parsedValue = 0.0;
		if (numberText.Contains("M"))
		{
			numberText = numberText.Replace("M", string.Empty);
			try
			{
				parsedValue = Convert.ToDouble(numberText);
			}
			catch
			{
			}
			parsedValue *= 1000000.0;
		}
		else if (numberText.Contains("K"))
		{
			numberText = numberText.Replace("K", string.Empty);
			try
			{
				parsedValue = Convert.ToDouble(numberText);
			}
			catch
			{
			}
			parsedValue *= 1000.0;
		}
		else
		{
			try
			{
				parsedValue = Convert.ToDouble(numberText);
			}
			catch
			{
			}
		}
		return (long)parsedValue;
	}

	public System.Collections.IEnumerator coTryAddToTotal(GameObject root)
	{
		tk2dTextMesh textMesh = root.GetComponentInChildren<tk2dTextMesh>();
		this.totalWinning += tryConvertFormattedNumber(textMesh.text);
		yield return new WaitForSeconds(2f);
		this.ShowTotal();
		yield break;
	}

	/// <summary>
	/// Jumps the count to the total. The final text appears on the next Update only while a roll-up
	/// is running.
	/// </summary>
	public void CutOffRollUp()
	{
		this.currentValue = this.totalWinning;
	}

	public void ShowTotal()
	{
		// Spreads the remaining gap over about 30 steps. For example, 3000 left gives a step of
		// 100; gaps under 30 use a step of 1.
		this.rollUpStep = (this.totalWinning - this.currentValue) / 30L;
		if (this.rollUpStep < 1L)
		{
			this.rollUpStep = 1L;
		}
		this.isRollingUp = true;
	}

    public void ReAttachTotalText()
    {
        TotalText.transform.parent = this.MovingRoot.transform;
    }
}
