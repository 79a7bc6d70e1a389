/*
 * Shows a credit amount on a child text mesh and fades it out. SetAmount writes the
 * short-formatted number; TriggerAlphaLerp starts a coroutine that lowers the text's alpha to
 * zero, then sets AnimationComplete and calls the callback given to RegisterAction. Awake must run
 * before either, since it looks up the "amountText" child both use.
 */
using UnityEngine;
using System.Collections;

public class AdventureCollection : MonoBehaviour 
{
    public long AmountToDisplay { get; protected set; }
    public bool AnimationStarted 
    { 
        get { return _colorLerpRoutine != null; }
    }
    public bool AnimationComplete { get; protected set; }

    private GameObject _amountText;
    /// <summary>
    /// Kept after the coroutine ends, so AnimationStarted stays true once TriggerAlphaLerp has run.
    /// </summary>
    private IEnumerator _colorLerpRoutine;
    private float lerpDuration = 0.25f;
    private System.Action<bool> _onAnimationComplete;

    private void Awake()
    {
        _amountText = transform.FindChild( "amountText" ).gameObject;
        AnimationComplete = false;
    }

    public void SetAmount(long amount)
    {
        AmountToDisplay = amount;
        string prettyAmount = NumberFormatter.FormatNumber(AmountToDisplay, NumberFormatter.FORMATTING.SHORT, 2);

        tk2dTextMesh text = _amountText.GetComponent<tk2dTextMesh>();
        tk2dTextMeshUtils.SetText(text, string.Format("{0}", prettyAmount));
    }

    public void RegisterAction( System.Action<bool> animationCompleteCallback )
    {
        _onAnimationComplete = animationCompleteCallback;
    }

    /// <summary>
    /// Marks the animation complete without fading it out or calling the registered callback.
    /// </summary>
    public void StopAnimation()
    {
        AnimationComplete = true;
        StopCoroutine( _colorLerpRoutine );
    }

    public void TriggerAlphaLerp()
    {
        _colorLerpRoutine = LerpTextAlpha();
        StartCoroutine( _colorLerpRoutine );
    }

    private IEnumerator LerpTextAlpha()
    {
        float elapsedtime = 0;
        tk2dTextMesh textRenderer = _amountText.GetComponent<tk2dTextMesh>();
        Color startColor = textRenderer.color;
        Color targetColor = new Color(startColor.r, startColor.g, startColor.b, 0f);

        // Time advances by the fixed step once per rendered frame, not by real time: with a 0.02
        // step the fade takes about 13 frames at any frame rate.
        while (elapsedtime < lerpDuration)
        {
            var step = elapsedtime / lerpDuration;
            textRenderer.color = Color.Lerp(startColor, targetColor, step);
            elapsedtime += Time.fixedDeltaTime;
            
            yield return null;
        }

        // Snaps to full transparency, because the loop exits before step reaches 1.
        textRenderer.color = targetColor;
        AnimationComplete = true;

        // Notify that the lerp finished
        if ( _onAnimationComplete != null ) {
            // Always receives true, since AnimationComplete is set just above.
            _onAnimationComplete( AnimationComplete );
        }

        yield break;
    }
}
