/*
 * Flies this object along a copy of a Catmull-Rom path prefab that is parented at EndPathTarget.
 * It waits DelayStart seconds, calls the started callback, tweens the object over FlightTime with
 * PathEasing, and then calls the finished callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class GenericDooberContainer : MonoBehaviour
{
    public GameObject DooberCatMullRomPath;
    public GoEaseType PathEasing;
    [Range(.01f, 10.0f)]
    public float DelayStart;
    public GameObject EndPathTarget;
    [Range(.01f, 10.0f)]
    public float FlightTime = 1.0f;

    public virtual void StartDoober(Action DooberFinished = null, Action DooberStarted = null)
    {
        StartCoroutine(coDooberReward(DooberFinished, DooberStarted));
    }

    protected virtual IEnumerator coDooberReward(Action DooberFinished = null, Action DooberStarted = null)
    {
        GameObject instantiantedPath = UnityEngine.Object.Instantiate(DooberCatMullRomPath);
        // Kept inactive, since it only supplies control points.
        instantiantedPath.SetActive(false);
        instantiantedPath.transform.parent = EndPathTarget.transform;
        instantiantedPath.transform.localPosition = Vector3.zero;
        SplineCurveCatmullRom path = instantiantedPath.GetComponent<SplineCurveCatmullRom>();
        // Destroyed FlightTime + DelayStart + 1 s later, for example 1 + 0.5 + 1 = 2.5 s, which
        // outlasts the flight.
        UnityEngine.Object.Destroy(instantiantedPath, FlightTime + DelayStart + 1.0f);

        // Delay
        yield return new WaitForSeconds(DelayStart);

        // Started callback
        if(DooberStarted != null)
        {
            DooberStarted();
        }

        // Replaces the first control point with this object so the path starts where the doober
        // is.
        path.controlPoints[0] = gameObject;
        GoTween tween = Go.to(gameObject.transform, FlightTime, new GoTweenConfig().positionPath(new GoSpline(path.GetSplinePointList(), false)));
        tween.easeType = PathEasing;
        yield return StartCoroutine(tween.waitForCompletion());

        // Finished callback
        if(DooberFinished != null)
        {
            DooberFinished();
        }
    }
}
