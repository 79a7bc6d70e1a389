/*
 * A count slot made of an empty icon plus a filled icon placed 2 units nearer in z, shown or
 * hidden through alpha. Initialize must run before any other method, since each one uses the icons
 * it creates. IsFilled and visible are tracked separately, so a fill set while hidden appears once
 * SetVisible(true) or Fade brings the icon back.
 */
using UnityEngine;
using System.Collections;

public class CountIcon : MonoBehaviour
{
	public bool IsFilled { get; private set; }

	private bool visible = true;
	
	private GameObject filledIcon = null;
	private GameObject emptyIcon = null;
	private GameObject iconSparkleBurstPrefab;

	public void Initialize(GameObject iconFilledPrefab, GameObject iconEmptyPrefab, GameObject iconSparkleBurstPrefab)
	{
		filledIcon = GameObjectUtils.AddAndPosition(iconFilledPrefab, gameObject);
		// The filled icon starts transparent, so only the empty one shows.
		tk2dSpriteUtils.AlphaTo(filledIcon.GetComponent<tk2dSprite>(), 0.0f);
		filledIcon.transform.Translate(new Vector3(0f, 0f, -2f));
		emptyIcon = GameObjectUtils.AddAndPosition(iconEmptyPrefab, gameObject);
		this.iconSparkleBurstPrefab = iconSparkleBurstPrefab;
	}

    public void SetIcon(bool fill)
	{
        // Alpha changes only when the fill state changes and the icon is visible; IsFilled is
        // recorded either way.
        if(fill && !IsFilled && visible)
		{
            tk2dSpriteUtils.AlphaTo(filledIcon.GetComponent<tk2dSprite>(), 1.0f);
        }
        else if(!fill && IsFilled && visible)
		{
            tk2dSpriteUtils.AlphaTo(filledIcon.GetComponent<tk2dSprite>(), 0.0f);
        }
		
        IsFilled = fill;
	}

	/// <summary>
	/// Unlike SetIcon, this ignores visibility. It pops the filled icon from zero scale to full
	/// over 0.3 s and, if a sparkle prefab was given, adds a burst 100 units nearer in z.
	/// </summary>
	public void FillIcon()
	{
        IsFilled = true;
		tk2dSpriteUtils.AlphaTo(filledIcon.GetComponent<tk2dSprite>(), 1.0f);
		filledIcon.transform.localScale = new Vector3(0f, 0f, 1f);
		filledIcon.transform.scaleTo(0.3f, new Vector3(1f, 1f, 1f));

		if(iconSparkleBurstPrefab != null)
		{
			var sparkleBurst = GameObjectUtils.AddAndPosition(iconSparkleBurstPrefab, gameObject);
			sparkleBurst.transform.Translate(new Vector3(0f, 0f, -100f));
		}
	}

	public void SetVisible(bool isVisible) 
	{
        visible = isVisible;
		if(isVisible) 
		{
            // The filled icon is touched only when IsFilled is set, so an unfilled slot keeps it
            // transparent whichever way visibility changes.
            if (IsFilled) 
			{
                tk2dSpriteUtils.AlphaTo(filledIcon.GetComponent<tk2dSprite>(), 1.0f);
            }
            tk2dSpriteUtils.AlphaTo(emptyIcon.GetComponent<tk2dSprite>(), 1.0f);
		} 
		else 
		{
            if (IsFilled) 
			{
                tk2dSpriteUtils.AlphaTo(filledIcon.GetComponent<tk2dSprite>(), 0.0f);
            }
            tk2dSpriteUtils.AlphaTo(emptyIcon.GetComponent<tk2dSprite>(), 0.0f);
		}
	}

    public void Fade(bool fadeIn, float fadeTime = 0.15f)
    {
        StartCoroutine(coFade(fadeIn, fadeTime));
    }

    private IEnumerator coFade(bool fadeIn, float fadeTime = 0.15f)
	{
        float fadeTo = fadeIn ? 1 : 0;

        if(IsFilled)
            StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(filledIcon.GetComponent<tk2dSprite>(), fadeTo, fadeTime));

        StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(emptyIcon.GetComponent<tk2dSprite>(), fadeTo, fadeTime));

        // visible is updated as soon as the tweens start, not when they finish.
        visible = fadeIn ? true : false;

        yield return null;
    }
}
