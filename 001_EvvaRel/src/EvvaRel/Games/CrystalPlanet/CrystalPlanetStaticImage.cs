/*
 * Flashes decorative images at random. After a random start delay it picks one image, and if it
 * has a tk2dSprite and an ImageControl child, it shows the child while the sprite fades to one
 * target colour and then another, then hides it. A random pause follows, and the cycle repeats
 * while repeatAnim is set.
 */
namespace EvvaRel.Games.CrystalPlanet{

using UnityEngine;
using System.Collections;

public class CrystalPlanetStaticImage : MonoBehaviour
{
    public float firstAnimDuration = 0.5f;
    public float secondAnimDuration = 0.5f;
    public GameObject[] imagesToAnimate;
    public Color tk2dSpriteTargetColor1 = Color.white;
    public Color tk2dSpriteTargetColor2 = Color.white;
    public float minStartDelay;
    public float maxStartDelay;
    public float maxDelayBetweenAnims = 1f;
    public bool repeatAnim;
    public float minDelayBetweenAnims;

    private float startDelayTotal;
    private float delayBetweenAnimsTotal;
    private int imageIndex;

    private void Start()
    {
        StartCoroutine(animateImage());
    }

    private IEnumerator animateImage()
    {
        startDelayTotal = UnityEngine.Random.Range(minStartDelay, maxStartDelay);
        yield return new WaitForSeconds(startDelayTotal);

        // The test sits at the end, so one image animates even when repeatAnim is false; the flag
        // is read each cycle, so clearing it stops after the current one.
        do
        {
            // Integer Range excludes the upper end, so every index of the array can be picked.
            imageIndex = UnityEngine.Random.Range(0, imagesToAnimate.Length);
            GameObject randImage = imagesToAnimate[imageIndex];

            tk2dSprite sprite = randImage.GetComponent<tk2dSprite>();
            if (sprite != null)
            {
                Transform img = randImage.transform.Find("ImageControl");
                if (img != null)
                {
                    float targetTime1 = this.firstAnimDuration;
                    float targetTime2 = this.secondAnimDuration;
                    img.gameObject.SetActive(true);
                    yield return StartCoroutine(spriteColorChange(targetTime1, sprite, sprite.color, tk2dSpriteTargetColor1));
                    // The second fade starts from wherever the first one left the colour.
                    yield return StartCoroutine(spriteColorChange(targetTime2, sprite, sprite.color, tk2dSpriteTargetColor2));
                    img.gameObject.SetActive(false);
                }
            }
            delayBetweenAnimsTotal = UnityEngine.Random.Range(this.minDelayBetweenAnims, this.maxDelayBetweenAnims);
            yield return new WaitForSeconds(delayBetweenAnimsTotal);

        } while (repeatAnim);
    }

    /// <summary>
    /// Lerps the sprite colour by elapsed over target time once per frame, e.g. 0.25 seconds into
    /// 0.5 gives the midpoint colour; durations up to 0.0001 skip the fade and only log.
    /// </summary>
    private IEnumerator spriteColorChange(float targetTime, tk2dSprite sprite, Color startColor, Color endColor)
    {
        if (targetTime > 0.0001)
        {
            float accumilatedTime = 0.0f;
            do
            {
                float timeRatio = accumilatedTime / targetTime;
                sprite.color = Color.Lerp(startColor, endColor, timeRatio);
                accumilatedTime += Time.deltaTime;
                yield return null;
            } while (accumilatedTime <= targetTime);
        }
        else
        {
            Debug.Log("FAIL: Animation time cannot be 0");
        }
    }
}
}
