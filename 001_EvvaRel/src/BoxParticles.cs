/*
 * Moves the object around a rectangle centred on Position, reaching one corner every 0.3 s in the
 * order top-left, top-right, bottom-right, bottom-left. An attached ParticleEmitter is switched
 * off once 1.2 s have passed since startTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxParticles : EffectsControllerScriptBase
{
    List<Vector3> controlPoints;
    public Vector3 Position;
    public float boxWidth = 320;
    public float boxHeight = 340;
    float timeBetweenPoints = 0.3f;
    float loopTime;
    float emitTime;

    // Use this for initialization
    void Start()
    {
        startTime = Time.time;
        // One lap is four 0.3 s segments, 1.2 s. Emission stops after the same span, so particles
        // are emitted for about one lap.
        loopTime = timeBetweenPoints * 4;
        emitTime = timeBetweenPoints * 4;
        controlPoints = new List<Vector3>();
        controlPoints.Add(Position - Vector3.right * boxWidth * 0.5f + Vector3.up * boxHeight * 0.5f);
        controlPoints.Add(Position + Vector3.right * boxWidth * 0.5f + Vector3.up * boxHeight * 0.5f);
        controlPoints.Add(Position + Vector3.right * boxWidth * 0.5f - Vector3.up * boxHeight * 0.5f);
        controlPoints.Add(Position - Vector3.right * boxWidth * 0.5f - Vector3.up * boxHeight * 0.5f);
        controllerUpdate();
    }

    protected override void controllerUpdate()
    {
        if (Time.time - startTime > emitTime && GetComponent<ParticleEmitter>() != null)
        {
            GetComponent<ParticleEmitter>().emit = false;
        }
        if (controlPoints.Count > 0)
        {
            // curTime is Time.time wrapped into one lap, so at 2.5 s it is 0.1. Segment i ends at
            // (i+1)×0.3 s and runs from corner i to corner i+1, with corner 3 wrapping back to
            // corner 0.
            var curTime = Time.time - (int)(Time.time / loopTime) * loopTime;
            for (int i = 0; i < controlPoints.Count; ++i)
            {
                var timePoint = (i + 1) * timeBetweenPoints;
                var indexLerp = (i + 1) % controlPoints.Count;
                if (curTime > timePoint)
                {
                   transform.position = controlPoints[indexLerp];
                }
                else
                {
                  // The factor shrinks toward 0 as curTime nears timePoint. At curTime 0.1 it is
                  // (0.3-0.1)/0.3 ≈ 0.67, which places the object a third of the way from corner 0
                  // to corner 1.
                  var lerpPos =    Vector3.Lerp(controlPoints[indexLerp], controlPoints[i], (timePoint - curTime) / timeBetweenPoints);
                  transform.position = lerpPos;
                    break;
                }
            }
        }

        base.controllerUpdate();
    }
}
