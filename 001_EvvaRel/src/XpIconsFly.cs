/*
 * Flies the child icons whose names contain "xp_icon" along a six-point Bezier curve toward the XP
 * target on the main view, then fires an XP event and plays hit effects. Start records real time
 * and calls InitParams, which gathers the icons, builds the control points and starts CoUpdate.
 * CoUpdate loads three prefabs one after another, then moves and spins the icons each frame. Once
 * 1.85 s of real time has passed it fires the event once, spawns the effects and fades the icons.
 * It destroys the whole object when lifeTime runs out.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class XpIconsFly : MonoBehaviour
{
    private bool hasStartedEmitting = false;
    private bool hasCreatedHitEffect = false;
    private float startTime = 0f;
    public float EmitTime = 1.5f;
    public Vector3 Destination = Vector3.zero;
    /// <summary>
    /// Total real-time life from Start, so time spent loading prefabs in CoUpdate also counts
    /// against it.
    /// </summary>
    private float lifeTime = 4.5f;
    /// <summary>
    /// Used twice: 1.85 s (flyTime + 0.2) triggers the hit, and flyTime * 3 = 4.95 normalizes each
    /// icon's curve time.
    /// </summary>
    private float flyTime = 1.65f;
    /// <summary>
    /// Stays at Int32.MinValue unless setClaimId runs. The hit check compares against
    /// Int32.MinValue, so an unset id goes to OnUpdateVipDisplay.
    /// </summary>
    private long claimId = Int32.MinValue;

    List<Vector3> cp = null;

    /// <summary>
    /// Filled by the asset callbacks in CoUpdate and instantiated at the hit.
    /// </summary>
    GameObject loyaltyDooberPrefab = null;
    GameObject meterEffectPrefab = null;
    List<GameObject> xpIcons = null;

    void Start()
    {
        startTime = TimeManager.GetInstance().RealTime;
        InitParams();
    }

    public void setClaimId(int claimId)
    {
        this.claimId = claimId;
    }

    void InitParams()
    {
        xpIcons = new List<GameObject>();

        foreach (Transform go in gameObject.transform)
        {
            if (go.name.Contains("xp_icon"))
                xpIcons.Add(go.gameObject);
        }

        // The target gets a 50-unit push along Vector3.forward. The x/y differences below are
        // taken against that pushed point.
        Destination = (ViewManager.GetInstance().GetMainView().GetXpBezierTarget().transform.position) + (Vector3.forward * 50);
        Vector3 horizontalDiffv = Vector3.right * (Destination - transform.position).x;
        Vector3 verticalDiffv = Vector3.up * (Destination - transform.position).y;
        cp = new List<Vector3>();
        // All six points start at this object's position and points 1–5 are offset below. cp[5]
        // ends at the target's x and y but keeps this object's z.
        for (int i = 0; i < 6; i++)
        {
            cp.Add(transform.position);
        }

        // Targets more than 200 units to the right get an arc scaled to the distance. Otherwise
        // the path swings by fixed world amounts (900 right, then 1000 and 700 left), giving a
        // wide loop whatever the distance.
        if (horizontalDiffv.x > 200)
        {
            cp[1] += horizontalDiffv * 0.21875f + verticalDiffv * 0.7625f;
            cp[2] += horizontalDiffv * 0.5f + verticalDiffv * 0.55f;
            cp[3] += horizontalDiffv * 0.78125f + verticalDiffv * 0.1625f;
            cp[4] += horizontalDiffv * 1.4125f + verticalDiffv * 0.3125f;
            cp[5] += horizontalDiffv + verticalDiffv;
        }
        else
        {
            cp[1] += (Vector3.right * 900) + verticalDiffv * 0.1625f;
            cp[2] += (Vector3.right * 900) + verticalDiffv * 0.3125f;
            cp[3] += (Vector3.right * (-1000)) + verticalDiffv * 0.55f;
            cp[4] += (Vector3.right * (-700)) + verticalDiffv * 0.7625f;
            cp[5] += horizontalDiffv + verticalDiffv;
        }
        StartCoroutine(CoUpdate());
    }

    IEnumerator CoUpdate() 
    {
        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/Loyalty_Doober_Starting_Burst", (go) =>
        {
            // Set only when the burst prefab loads; until then the loop below runs but moves
            // nothing.
            hasStartedEmitting = true;
            GameObject temp = Instantiate(go);
            temp.transform.position = this.transform.position;
            temp.transform.parent = ScreenUtils.GetSubview();
            Destroy(temp, 5f);
        },false, false, false, true);

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/Loyalty_Doober_Hit", (go) =>
        {
            loyaltyDooberPrefab = go;
        }, false, false, false, true);

        yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/LoyaltyMeterEffect", (go) =>
        {
            meterEffectPrefab = go;
        }, false, false, false, true);

        float increasingTime = 0f;
        bool meterFade = false;
        float fadeTime = 2.5f;

        while (TimeManager.GetInstance().RealTime - startTime < lifeTime)
        {
            if (hasStartedEmitting)
            {
                for (int i = 0; i < xpIcons.Count; i++)
                {
                    // increasingTime is advanced inside the per-icon loop, so each frame it grows
                    // by icon count times DeltaTime, and icon i leads by i*0.45. With three icons,
                    // icon 2 starts at 0.9/4.95 ≈ 0.18. Icons stay put until their value passes
                    // 0.1. The 1.2 power eases the start of the curve.
                    float controlTime = (increasingTime + i * 0.45f) / (flyTime * 3);
                    var bezierTime = Math.Pow(controlTime, 1.2f);

                    if (controlTime > 0.1f)
                    {
                        if (controlTime <= 1f && cp.Count >= 6)
                        {
                            xpIcons[i].transform.position = BezierCurve.Bezier6(cp[0], cp[1], cp[2], cp[3], cp[4], cp[5], (float)bezierTime);
                        }
                        else
                        {
                            // Past the end of the curve the icon snaps to Destination, whose z
                            // includes the forward push.
                            xpIcons[i].transform.position = Destination;
                        }
                    }
                    increasingTime += TimeManager.GetInstance().DeltaTime;

                    // Adds the spin once per icon while not fading; the Rotation component is
                    // reused on later frames.
                    if (null == xpIcons[i].GetComponent<Rotation>() && !meterFade)
                    {
                        Rotation r = xpIcons[i].AddComponent<Rotation>();
                        r.rotationSpeedX = 0f;
                        r.rotationSpeedY = 1080f;
                    }

                    // When fading starts, the spin is removed and a fixed orientation set. Icons
                    // after the first turn fully transparent at once.
                    if (meterFade)
                    {
                        tk2dBaseSprite xpIconSprite = xpIcons[i].GetComponent<tk2dBaseSprite>();
                        if (null != xpIconSprite.GetComponent<Rotation>())
                        {
                            Destroy(xpIconSprite.GetComponent<Rotation>());
                            xpIconSprite.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(-5, 180, 180));
                        }

                        if (i > 0)
                        {
                            xpIconSprite.color = new Color(0f, 0f, 0f, 0f);
                        }
                        else
                        {
                            float iconAlpha;
                            if (fadeTime > 0)
                                iconAlpha = fadeTime / 2.6f;
                            else
                            {
                                iconAlpha = 0;
                            }
                            xpIconSprite.color = new Color(xpIconSprite.color.r, xpIconSprite.color.g, xpIconSprite.color.b, iconAlpha);
                        }
                    }
                }

                if (meterFade)
                {
                    fadeTime -= TimeManager.GetInstance().DeltaTime;
                }

                // One-shot gate. An id left at Int32.MinValue fires the VIP display update, any
                // other id claims that XP. Both effects spawn at the XP target and self-destroy
                // after 5 s.
                if (TimeManager.GetInstance().RealTime - startTime > flyTime + 0.2f && !hasCreatedHitEffect)
                {
                    if(claimId == Int32.MinValue)
                        EventManager.OnUpdateVipDisplay();
                    else
                        EventManager.OnClaimXp(claimId);

                    meterFade = true;
                    GameObject temp = Instantiate(loyaltyDooberPrefab);
                    temp.transform.position = ViewManager.GetInstance().GetMainView().GetXpBezierTarget().transform.position;
                    temp.transform.parent = ScreenUtils.GetSubview();
                    Destroy(temp, 5f);

                    GameObject vipMeterEffect = Instantiate(meterEffectPrefab);
                    vipMeterEffect.transform.position = ViewManager.GetInstance().GetMainView().GetXpBezierTarget().transform.position;
                    vipMeterEffect.transform.parent = ScreenUtils.GetSubview();
                    Destroy(vipMeterEffect, 5f);
                    hasCreatedHitEffect = true;
                }
            }
            yield return null;
        }

        // Reached once lifeTime has elapsed; it destroys the icons along with the object.
        Destroy(this.gameObject);
    }
}
