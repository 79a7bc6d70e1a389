/*
 * An alert that either blocks or does not. When blocking, it sits at z 0 with its alpha masks
 * shown. When not blocking, it sits at z 125 with the masks hidden and the ray limit replaced by
 * 10. SetBlocking can be called before Start, which then applies it, or after, in which case the
 * masks are toggled directly.
 */
using UnityEngine;

public class WaitingAlert : Alert
{
	private bool alreadyStarted = false;
	private bool isBlocking = true;
	
	// Use this for initialization
	protected override void Start ()
	{
		alreadyStarted = true;
		if (isBlocking)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
			if (spriteAlphaMask != null)
			{
				spriteAlphaMask.gameObject.SetActive(true);
			}
			if (tk2dSpriteAlphaMask != null)
			{
				tk2dSpriteAlphaMask.gameObject.SetActive(true);
			}
		}
		else
		{
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 125f);
			if (spriteAlphaMask != null)
			{
				spriteAlphaMask.gameObject.SetActive(false);
			}
			if (tk2dSpriteAlphaMask != null)
			{
				tk2dSpriteAlphaMask.gameObject.SetActive(false);
			}
		}
		
		base.Start();
		if (!isBlocking)
		{
			// Replaces the latest ray limit with 10 for the non-blocking case; OnDestroy pops one
			// limit again.
			RaycastManager.GetInstance().PopRayLimit();
			RaycastManager.GetInstance().PushRayLimit(10f);
		}
	}
	
	protected override void OnDestroy()
	{
		RaycastManager.GetInstance().PopRayLimit();
		base.OnDestroy();
	}
	
	public void SetBlocking(bool isBlocking)
	{
		this.isBlocking = isBlocking;
		shouldShowAlphaMask = isBlocking;
		shouldHideAlphaMask = isBlocking;
		shouldPauseGame = isBlocking;
		// Before Start runs, only the flags change and Start applies them.
		if (alreadyStarted)
		{
			if (spriteAlphaMask != null)
			{
				if (isBlocking)
				{
					spriteAlphaMask.transform.localScale = Vector3.one;
				}
				spriteAlphaMask.gameObject.SetActive(isBlocking);
			}
			if (tk2dSpriteAlphaMask != null)
			{
				if (isBlocking)
				{
					tk2dSpriteAlphaMask.transform.localScale = Vector3.one;
				}
				tk2dSpriteAlphaMask.gameObject.SetActive(isBlocking);
			}
		}
	}
	
	public bool IsBlocking()
	{
		return isBlocking;
	}
	
	protected override bool OnBackButtonPressed()
	{
		// The back button cancels only a non-blocking alert, and always reports the press as
		// handled.
		if (!isBlocking)
		{
			OnCancel();
		}
		return true;
	}
}
