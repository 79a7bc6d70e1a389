/*
 * Drives the spin button's appearance: the colour of its Fill sprite, its particle sparkles and
 * its text fields. A colour change runs as a coroutine that fades the sprite and records
 * currentColor only at the end. A loop started in Awake pulses the fill every five seconds while
 * the sparkles emit and the button accepts input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpinButton : SpinButtonBase
{
    private const float COLOR_INTERVAL = (float)1.0;

    private tk2dSprite buttonFillSprite;
    private Color currentColor;

    public bool glowActive
    {
        get { return sparkles.emission.enabled; }
        set
        {
            if (sparkles != null)
            {
                var em = sparkles.emission;
                em.enabled = value;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        currentColor = COLOR_NORMAL;
        // Requires a child named Fill that carries a tk2dSprite.
        this.buttonFillSprite = this.transform.Find("Fill").GetComponent<tk2dSprite>();

        this.buttonFillSprite.color = currentColor;

        StartCoroutine(PulseButton());
    }

    public override void SetButtonEnabled(bool isEnabled)
    {
        Color color = (isEnabled ? COLOR_NORMAL : COLOR_INACTIVE);

        this.SetButtonEnabledWithColor(isEnabled, color);
    }

    public override void SetButtonEnabledWithColor(bool isEnabled, Color color)
    {
        // Calls the base version directly, because this class's SetButtonEnabled routes back here
        // and would recurse.
        base.SetButtonEnabled(isEnabled);
        this.SetColor(color);

        // sparkles is looked up lazily; its emission follows the enabled state and its object is
        // moved to the UI layer.
        if (sparkles == null)
        {
            sparkles = GetComponentInChildren<ParticleSystem>();
        }

        if (sparkles != null)
        {
            var em = sparkles.emission;
            em.enabled = isEnabled;

            CameraUtils.SetLayerRecursively(sparkles.gameObject, (int)Layer.UI);
        }
    }

    public Color GetColor()
    {
        return currentColor;
    }

    public override void SetColor(Color target)
    {
        // The object is activated first, because Unity cannot start a coroutine on an inactive
        // object.
        this.gameObject.SetActive(true);
        StartCoroutine(SetColorHelper(target));
    }

    public void SetDefaultColor(Color target)
    {
        this.SetColor(target);
        // Also replaces the normal and pulse colours, so later enables return to target and a
        // pulse no longer changes the fill.
        COLOR_NORMAL = target;
        COLOR_PULSE = target;
    }

    IEnumerator SetColorHelper(Color target)
    {

        // Each frame lerps from the sprite's current colour, so the fade converges faster than
        // linear and ends after about COLOR_INTERVAL seconds, e.g. ten frames at 0.1 s each.
        // GetColor and checkButtonColor report the old colour until the fade ends.
        for (float lerpVal = (float)0.0; lerpVal < (float)1.0; lerpVal += Time.deltaTime/COLOR_INTERVAL)
        {
            this.buttonFillSprite.color = Color.Lerp(this.buttonFillSprite.color, target, lerpVal);
            yield return new WaitForEndOfFrame();
        }
        this.buttonFillSprite.color = target;
        this.currentColor = target;
    }

    public override void SetTypeText(string text)
    {
        // Unity's object truth check skips a missing or destroyed text component.
        if (this.typeText)
            typeText.SetText(text);
    }

    public override void SetSpinText(string text)
    {
        if (this.spinText)
            spinText.SetText(text);
    }

    public override void SetAmount(long amount)
    {
        if (this.amountText)
            amountText.SetText(NumberFormatter.FormatNumber(amount, NumberFormatter.FORMATTING.COMMAS_ONLY, 2));
    }

    public void SetAmount(string text)
    {
		if (this.amountText)
			amountText.SetText (text);
    }

    public bool checkButtonColor(Color color)
    {
        return color == currentColor;
    }

    IEnumerator PulseButton()
    {
        while (true) {

			if (sparkles == null)
			{
				sparkles = GetComponentInChildren<ParticleSystem>();
			}
            // Wait 5 secs before checking
            yield return new WaitForSeconds((float)5.0);

			if (sparkles != null)
			{
                // Only pulse if sparkles are active
                if (sparkles.emission.enabled && IsAcceptingInput)
                {
                    // Fades to COLOR_PULSE and then back to currentColor, each leg lasting about
                    // 0.2 s.
                    for (float lerpVal = (float)0.0; lerpVal < (float)1.0; lerpVal += Time.deltaTime / 0.2f)
                    {
                        this.buttonFillSprite.color = Color.Lerp(this.buttonFillSprite.color, COLOR_PULSE, lerpVal);
                        yield return new WaitForEndOfFrame();
                    }
                    for (float lerpVal = (float)0.0; lerpVal < (float)1.0; lerpVal += Time.deltaTime / 0.2f)
                    {
                        this.buttonFillSprite.color = Color.Lerp(this.buttonFillSprite.color, currentColor, lerpVal);
                        yield return new WaitForEndOfFrame();
                    }
                    
                }
			}         

        }
    }

}
