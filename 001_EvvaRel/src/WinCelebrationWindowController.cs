/*
 * Animates a win amount counting up on a text mesh. Start records the start time and the number's
 * base scale, fills the title texts and draws the first value. Update then redraws about every
 * 0.05 seconds. Over three seconds each redraw moves the shown value from 20% of TotalWin up to
 * TotalWin and grows the scale from 1x to 1.7x. After that it holds the full total with two
 * decimals at 1.7x.
 */
using System;
using UnityEngine;

public class WinCelebrationWindowController : MonoBehaviour
{
	public tk2dTextMesh NPTitleText;
	public tk2dTextMesh TitleText;
	public tk2dTextMesh NumberText;
	public tk2dTextMesh ShadowNumberText;
	public GameObject NumberTextObj;

	private float timeSinceLastAdd;
	private float startTime;
	private Vector3 originalScale;

	private float totalAddingTime = 3.0f;
	private float deltaTimeBetweenAdding = 0.05f;
	public long TotalWin = (long) 1E9;
	private float scaleFactor = 1.7f;
	private int startNumberPercentage = 20;
	public string Unit = string.Empty;
	public string NPTitle;
	public string Title;

	void Start()
	{
		if (NumberTextObj != null)
			NumberTextObj.GetComponent<Renderer>().material.color = Color.cyan;

		startTime = Time.time;
		// Stored once so every redraw multiplies from the base scale instead of compounding the
		// previous frame's growth.
		originalScale = NumberText.scale;

		updateNumber();

		try
		{
			if (TitleText != null)
			{

				tk2dTextMeshUtils.SetText(TitleText, Title);
			}
			// Looks the child up by name and overwrites any inspector value; with no such child
			// the field becomes null and the NP title is skipped.
			NPTitleText = (GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-titleText") == null) ? null : GameObjectUtils.GetChildGameObjectByName(gameObject, "NP-titleText").GetComponent<tk2dTextMesh>();
			if (NPTitleText != null)
			{
				tk2dTextMeshUtils.SetText(NPTitleText, NPTitle);
				}
			}
		catch
		{
			Debug.Log("Error in line 52 of WinCelebrationWindowController, check above for terribleness");
		}
	}
	
	void Update()
	{
		timeSinceLastAdd += Time.deltaTime;
		
		// updateNumber resets timeSinceLastAdd to 0, so redraws happen on the first frame past
		// each 0.05 s gap.
		if (timeSinceLastAdd > deltaTimeBetweenAdding)
		{
			updateNumber();
		}
	}

	void updateNumber()
	{
		long newNumber;
		float scaleFact = 1f;
		int nrDecimals = 2;

		if (Time.time - startTime > totalAddingTime)
		{
			newNumber = TotalWin;
			scaleFact = scaleFactor;
		}
		else
		{
			newNumber = (long)(startNumberPercentage * 0.01f * TotalWin + (Time.time - startTime) / totalAddingTime * TotalWin * 0.01f * (100 - startNumberPercentage));
			nrDecimals = 0;
			scaleFact = scaleFact + ((Time.time - startTime) / totalAddingTime) * (scaleFactor - 1);

		}

		string formattedNumber;
		formattedNumber = formattedNumber = NumberFormatter.FormatNumber(newNumber,NumberFormatter.FORMATTING.SHORT, nrDecimals);


		try
		{
			string numberText = string.Empty;
			// A zero total shows only a space and the unit, with no number.
			if (TotalWin == 0)
			{
				numberText = string.Empty;
			}
			else
			{
				numberText = formattedNumber;
			}
			NumberText.scale = originalScale * scaleFact;
			if (ShadowNumberText != null)
				ShadowNumberText.scale = originalScale * scaleFact;
			tk2dTextMeshUtils.SetText(NumberText, numberText + " " + this.Unit);
		}
		catch (Exception e)
		{
			throw e;
		}
		timeSinceLastAdd = 0f;
	}
}
