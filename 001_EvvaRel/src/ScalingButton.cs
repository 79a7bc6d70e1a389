using System;
using UnityEngine;

/// <summary>
/// This is a button that when scaled will have special effects to the button fill image, or graphics that respond to scaling
///   To change the direction of the gradient, select the Fill gameobject that is a child of the Base gameobject of the button, and adjust the direction in the GradientController component
/// </summary>
public class ScalingButton : BaseButton
{
    #region Member Variables
    //Scale up and scale down the button when up/down
    private float m_startScale;
    private float m_endScale;
    public float m_targetScale = 0.9f;
    public float m_scaleTime = 0.05f;

    private Vector3 m_defaultScale = new Vector3(1.0f, 1.0f, 1.0f);

    //Color the button
    private GradientController m_buttonFillGradient;
    private bool m_isHandlingButtonUpColor = true;
    private bool isDisabledColor = false;
    #endregion

    #region Properties
    public bool IsHandlingButtonUpColor
    {
        set
        {
            m_isHandlingButtonUpColor = value;
        }
    }
    #endregion

    #region Virtual Functions
    protected override void Awake()
    {
        base.Awake();
        GameObject buttonFillGameObject = 
            GameObjectUtils.GetChildGameObjectByName(gameObject, "Base");
        if (null != buttonFillGameObject)
        {
            buttonFillGameObject = GameObjectUtils.GetChildGameObjectByName(buttonFillGameObject, "Fill");
            if (null != buttonFillGameObject)
            {
                m_buttonFillGradient = buttonFillGameObject.GetComponent<GradientController>();
            }
        }
    }

    protected override void SetupDerivedButton()
    {
        SetDefaultScale(transform.localScale);
    }

    protected override void ButtonUp(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        base.ButtonUp(isPlayingSound, isFiringEvent);
        if(m_isHandlingButtonUpColor && null != m_buttonFillGradient)
        {
            ColorButtonDeactivated(false);
        }
        ScaleButtonUp();
    }

    private void ScaleButtonUp()
    {
        // The start is the current size as a fraction of the default, so a release mid-press
        // resumes from wherever the shrink reached; dividing the signed values keeps a mirrored button
        // (negative x scale) from animating from a negative factor.
        m_startScale = transform.localScale.x / m_defaultScale.x;
        m_endScale = 1.0f;
        if (gameObject.activeInHierarchy)
        {
            // Skips the animation when already at default size, so a release without a prior press
            // does no work.
            if (transform.localScale.x != m_defaultScale.x)
            {
                // Coroutines are started and stopped by name so a new press or release cancels the
                // running one instead of stacking two writers on localScale.
                StopCoroutine("coScale");
                StartCoroutine("coScale");
            }
        }
        else
        {
            // Coroutines cannot run on an inactive object, so the final size is applied at once.
            transform.localScale = m_defaultScale * m_endScale;
        }
    }

    protected override void ButtonDown(bool isPlayingSound = true, bool isFiringEvent = true)
    {
        base.ButtonDown(isPlayingSound, isFiringEvent);
        // Shrinking always starts from full size, not from the current scale.
        m_startScale = 1.0f;
        m_endScale = m_targetScale;

        if (gameObject.activeInHierarchy)
        {
            // This compares the raw x scale with the target factor, which only matches when the
            // default scale is 1; with another default the animation reruns every press.
            if (transform.localScale.x != m_targetScale)
            {
                StopCoroutine("coScale");
                StartCoroutine("coScale");
            }
        }
        else
        {
            transform.localScale = m_defaultScale * m_endScale;
        }

    }
    protected void SetButtonFillGradientColors(Color startColor, Color endColor)
    {
        m_buttonFillGradient.SetGradient(m_buttonFillGradient.direction, startColor, endColor, false);
    }

    protected ColorUtils.ColorGradient GetDefaultButtonFillGradientColors()
    {
        return new ColorUtils.ColorGradient(m_buttonFillGradient.startColor, m_buttonFillGradient.endColor);
    }

    protected override void ButtonDisabled()
    {
        base.ButtonDisabled();
        // Before Awake has finished, the gradient and default scale are not yet cached.
        if (IsButtonAwake)
        {
            ResetScale();
            ColorButtonDeactivated();
        }
    }
    #endregion

    #region Scale Functions
    private void ResetScale()
    {
        StopCoroutine("coScale");
        transform.localScale = m_defaultScale;
    }
    
    /// <summary>
    /// Uses real time so the animation still completes when Time.timeScale is 0, for example in a
    /// paused menu. With m_scaleTime 0.05 and a 0.9 target, a press goes 1.0 to 0.9 in about three
    /// frames at 60 fps.
    /// </summary>
    protected System.Collections.IEnumerator coScale()
    {
        float t0 = Time.realtimeSinceStartup;
        Vector3 scale = m_defaultScale;
        float s = 0.0f;

        while (s < m_scaleTime)
        {
            float t = Mathf.Clamp01(s / m_scaleTime);
            float scl = Mathf.Lerp(m_startScale, m_endScale, t);
            scale = m_defaultScale * scl;

            transform.localScale = scale;

            yield return 0;
            s = (Time.realtimeSinceStartup - t0);
        }

        // The loop exits on the first frame past the duration, so the exact end scale is set here.
        transform.localScale = m_defaultScale * m_endScale;
    }

    public void SetDefaultScale(Vector3 defaultScale)
    {
        m_defaultScale = defaultScale;
    }

    public void SetTargetScale(float targetScale)
    {
        m_targetScale = targetScale;
    }

    public void SetScaleTime(float scaleTime)
    {
        m_scaleTime = scaleTime;
    }
    #endregion

    /// <summary>
    /// The flag makes repeated calls with the same argument do nothing, so a disabled button is
    /// greyed only once.
    /// </summary>
    public void ColorButtonDeactivated(bool deactivate = true)
    {
        if (deactivate)
        {
            if (!isDisabledColor)
            {
                if (null != m_buttonFillGradient)
                {
                    SetButtonFillGradientColors(ColorUtils.ColorFromIntRgb(118, 118, 118), ColorUtils.ColorFromIntRgb(118, 118, 118));
                }
                isDisabledColor = true;
            }
        }
        else
        {
            if (isDisabledColor)
            {
                if (null != m_buttonFillGradient)
                {
                    // Restores the gradient's own stored start and end colors.
                    SetButtonFillGradientColors(m_buttonFillGradient.startColor, m_buttonFillGradient.endColor);
                }
                isDisabledColor = false;
            }
        }
    }
}
