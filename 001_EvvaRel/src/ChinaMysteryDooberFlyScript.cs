/*
 * Flies a sprite to a point near a target, spinning it, then shakes the target like a struck gong
 * and lets the sprite drop and fade. InitParams starts the sequence: it records the optional
 * Popsicle and marks it to wait for the spin. MoveToPosition then runs the flight and starts the
 * gong shake, the final turn and the fade. The burst instance it attaches to the target stays
 * alive until CleanUp destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Audio;
using EvvaRel.Framework;

public class ChinaMysteryDooberFlyScript : MonoBehaviour
{
    public Vector3 Destination = Vector3.zero;

    protected Popsicle CurrentPopsicle = null;
    protected GameObject MeterBurstPrefab = null;
    protected GameObject MeterBurstPrefabInstant;

    public void InitParams(GameObject target, Vector3 offset, GameObject meterBurstPrefab, Popsicle popsicle = null)
    {
        if (popsicle != null)
        {
            CurrentPopsicle = popsicle;
            CurrentPopsicle.waitForSpin = true;
        }

        MeterBurstPrefab = meterBurstPrefab;

        Destination = target.transform.position;
        StartCoroutine(MoveToPosition(target, Destination, .2f, meterBurstPrefab));
    }

    public virtual IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab)
    {
        var elapsedTime = 0.0f;
        var startingPos = transform.position;
        // The landing point is 105 units right of and 25 units below the target, at the target's
        // z. For example, a target at (0, 0, 5) gives a landing point of (105, -25, 5).
        newPosition = new Vector3(newPosition.x + 105f, newPosition.y - 25f, target.transform.position.z);

        yield return new WaitForSeconds(0.75f);

        float angleZ = 0f;
        float deltaT = 0f;

        // Over 'time' seconds (0.2 when started from InitParams), the position and the z rotation
        // ramp from the start to the landing point and from 0° to 360°. The loop stops just short
        // of a ratio of 1, so the snap below completes both.
        while (elapsedTime < time)
        {
            deltaT = elapsedTime / time;
            transform.position = Vector3.Lerp(startingPos, newPosition, deltaT);
            angleZ = Mathf.Lerp(0, 360, deltaT);
            transform.rotation = Quaternion.Euler(0f, 0f, angleZ);

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("Chinamystery"), SoundList.chinamystery_Gong);
        StartCoroutine(GongShakeFX(target));
        
        // The burst is parented to the target at local zero, so it sits on the target and moves
        // with it.
        MeterBurstPrefabInstant = Instantiate(meterBurstPrefab);
        MeterBurstPrefabInstant.transform.parent = target.transform;
        MeterBurstPrefabInstant.transform.localPosition = Vector3.zero;

        // After one more frame, the sprite is snapped onto the landing point. It then drops 165
        // local units, turns from 350° to -120° and fades to alpha 0, each over 1 s.
        yield return null;
        transform.position = newPosition;
        transform.rotation = Quaternion.Euler(0f, 0f, 360f);
        transform.localPositionTo(1f, transform.localPosition + (Vector3.down * 165f), false);
        StartCoroutine(RotateFinal(1f));
        StartCoroutine(tk2dSpriteUtils.AlphaTweenTo(GetComponent<tk2dSprite>(), 0f, 1f));
    }

    public void CleanUp()
    {
        if (MeterBurstPrefab)
        {
            Destroy(MeterBurstPrefabInstant);    
        }
    }

    private IEnumerator RotateFinal(float time)
    {
        float angleZ = 0f;
        float deltaT = 0f;
        float elapsedTime = 0f;

        while (elapsedTime < time)
        {
            deltaT = elapsedTime / time;
            angleZ = Mathf.Lerp(350, -120, deltaT);
            transform.rotation = Quaternion.Euler(0f, 0f, angleZ);

            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Pulses the target's scale with shrinking swings: i = 0 to 5 gives 1.06, 0.95, 1.04, 0.97,
    /// 1.02 and 0.99, each tweened over 0.05 s. The scale is then reset to exactly one.
    /// </summary>
    private IEnumerator GongShakeFX(GameObject target)
    {
        for (int i = 0; i < 6; i++)
        {
            target.transform.scaleTo(0.05f, i % 2 == 0 ? 1.06f - (0.01f * i) : 0.94f + (0.01f * i), false);
            yield return new WaitForSeconds(0.05f);
        }

        target.transform.localScale = Vector3.one;

        yield return null;
    }
}
