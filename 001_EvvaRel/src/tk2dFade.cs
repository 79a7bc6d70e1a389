/*
 * Fades the alpha of the tk2d sprites and text meshes on this object and its children. Start
 * caches them through GetAlphableComponents. FadeInTo1 or FadeOutTo0 arms a countdown, and Update
 * derives the alpha from the time left and writes it into each cached component, keeping its RGB.
 * Components added later are not faded until GetAlphableComponents runs again.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class tk2dFade : MonoBehaviour
{
	public enum tk2dFadeMode
	{
		FADE_IN,
		FADE_OUT
	}

	protected float totalFadeTime;

	protected bool fadeStarted;

	protected float fadeTimer;

	protected tk2dFade.tk2dFadeMode fadeMode = tk2dFade.tk2dFadeMode.FADE_OUT;

	protected float currentAlpha = 1f;

	private List<tk2dBaseSprite> baseSprites = new List<tk2dBaseSprite>();

	private List<tk2dTextMesh> textSprites = new List<tk2dTextMesh>();

	/// <summary>
	/// Clears first so repeated calls don't pile up entries. GetComponentsInChildren also returns
	/// this object's own components, so the root's sprite and text mesh can appear twice.
	/// </summary>
	public void GetAlphableComponents()
	{
		this.baseSprites.Clear();
		this.textSprites.Clear();
		
		if (this.gameObject != null)
		{
			tk2dBaseSprite tk2dBaseSprite = this.gameObject.GetComponent<tk2dBaseSprite>();

			if (tk2dBaseSprite != null)
			{
				this.baseSprites.Add(tk2dBaseSprite);
			}

			tk2dTextMesh textMesh = this.gameObject.GetComponent<tk2dTextMesh>();

			if (textMesh != null)
			{
				this.textSprites.Add(textMesh);
			}
			
			IList<tk2dBaseSprite> componentsInChildren = this.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
			
			foreach (tk2dBaseSprite current in componentsInChildren)
			{
				this.baseSprites.Add(current);
			}

			IList<tk2dTextMesh> textmesh = this.gameObject.GetComponentsInChildren<tk2dTextMesh>();

			foreach (tk2dTextMesh current in textmesh)
			{
				this.textSprites.Add(current);
			}
		}
	}
	
	private void Start()
	{
	  this.GetAlphableComponents();
	}

	private void Update()
	  {
		if (this.fadeStarted)
		  {
			this.fadeTimer -= Time.deltaTime;

		 	// Clamps at zero and stops, but this frame still runs the switch. A fade-in therefore
		 	// ends at exactly 1 and a fade-out at exactly 0.
		 	if (this.fadeTimer <= 0f)
		    {
			  this.fadeTimer = 0f;

			  this.fadeStarted = false;
		    }

			switch (this.fadeMode)
			  {
			  case tk2dFade.tk2dFadeMode.FADE_IN:
				// Example: a 2 s fade-in with 0.5 s left gives alpha 1 - 0.25 = 0.75.
				this.currentAlpha = 1f - this.fadeTimer / this.totalFadeTime;
				break;
			  case tk2dFade.tk2dFadeMode.FADE_OUT:
				this.currentAlpha = this.fadeTimer / this.totalFadeTime;
				break;
			  }
			this.updateImages();
		  }
	  }

	private void updateImages()
	  {
		using (List<tk2dBaseSprite>.Enumerator enumerator = this.baseSprites.GetEnumerator())
		  {
			while (enumerator.MoveNext())
			  {
				tk2dBaseSprite current = enumerator.Current;

				current.color = new Color(current.color.r, current.color.g, current.color.b, this.currentAlpha);
			  }
		  }
			using (List<tk2dTextMesh>.Enumerator enumerator = this.textSprites.GetEnumerator())
		{

			while (enumerator.MoveNext())
			{
				tk2dTextMesh current = enumerator.Current;

				// Gradient text meshes carry a second color, so both get the alpha to fade evenly.
				if (current.useGradient)
				{
					current.color = new Color(current.color.r, current.color.g, current.color.b, this.currentAlpha);
					current.color2 = new Color(current.color2.r, current.color2.g, current.color2.b, this.currentAlpha);
				}
				else
				{
					current.color = new Color(current.color.r, current.color.g, current.color.b, this.currentAlpha);
				}
			}
		}

	}

	/// <summary>
	/// Starting a fade mid-fade restarts from the full time. Alpha jumps to the mode's start value
	/// rather than continuing from currentAlpha.
	/// </summary>
	public void FadeInTo1(float time)
	  {
		this.fadeStarted = true;
		this.totalFadeTime = time;
		this.fadeTimer = time;
		this.fadeMode = tk2dFade.tk2dFadeMode.FADE_IN;
	  }

	public void FadeOutTo0(float time)
	  {
		this.fadeStarted = true;
		this.totalFadeTime = time;
		this.fadeTimer = time;
		this.fadeMode = tk2dFade.tk2dFadeMode.FADE_OUT;
	  }
}
