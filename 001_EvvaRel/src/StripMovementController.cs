/*
 * Extends Slider with two-finger pinch zoom on the strip camera, and keeps the strip effects
 * camera's orthographic size in step with it. Each Update runs the base update, then HandleZoom,
 * then ConstrainDestination on the current local position, then copies the strip camera's size to
 * the effects camera if that size changed. Update ignores ConstrainDestination's return value, so
 * that call only refreshes the static MAX/MIN bounds. When parentViewController is set,
 * RegisterMapTransform must be called first, because mapTransform is read there.
 */
using UnityEngine;
using System.Collections;

public class StripMovementController : Slider {

    public ViewController parentViewController;

    public float upperMapConstraintFudgeNumber = 800f;
    /// <summary>
    /// Static, so every instance shares one set of bounds, rewritten each frame by
    /// ConstrainDestination when parentViewController is set.
    /// </summary>
    public static float MAX_X, MAX_Y, MIN_X, MIN_Y;
    
    public Vector3 offsetOffset;

    float lastPinchDistance;
    float zoomMod = 200f;

    float mapConstrainWidth;

    Transform mapTransform;
    
    public float minCamOrtho = 640;
    public float maxCamOrtho = 1000;
    /// <summary>
    /// Starting at float.MaxValue makes the first Update always copy the strip camera's size to the
    /// effects camera.
    /// </summary>
    private float prevOrthoSize = float.MaxValue;
    
    protected override void Awake() {
        base.Awake();
    }
    
    protected override void Update()
    {
        base.Update();
        HandleZoom();
        ConstrainDestination(transform.localPosition);
        
        Camera stripCam = CameraManager.GetInstance().GetStripCamera();
        if (stripCam.orthographicSize != prevOrthoSize)
        {
            Camera stripEff = CameraManager.GetInstance().GetStripEffectsCamera();
            stripEff.orthographicSize = stripCam.orthographicSize;
            prevOrthoSize = stripCam.orthographicSize;
        }
    }

    public void RegisterMapWidthConstraint(float w, float pad) {
        mapConstrainWidth = w + pad;
    }

    public void RegisterMapTransform(Transform mapTransform) {
        this.mapTransform = mapTransform;
    }

    public float GetAnchorScale() {
        return uiAnchor.localScale.x;
    }

    private void HandleZoom() {

        int i = 0;
        foreach (Touch touch in Input.touches) {


            // Resets the baseline when a finger lands while exactly two touches exist, so the
            // first pinch frame measures from the new spread.
            if (touch.phase == TouchPhase.Began && Input.touchCount == 2) {
                lastPinchDistance = GetDistanceBetweenFingers();
            }
            if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
                i++;
            }
            // i counts touches that are not ended or canceled, so the zoom step runs once per
            // frame, when the second active touch is reached.
            if (i == 2) {
                float newPinchDistance = GetDistanceBetweenFingers();
                // Example: spread grows by 40 px with deltaTime 0.02 gives diff 0.4; zoomDir
                // becomes -100, so the size drops by 40 (zoom in).
                float diff = (Mathf.Abs(newPinchDistance - lastPinchDistance) * Time.deltaTime) / 2f;
                float zoomDir = zoomMod / 2;

                if (newPinchDistance > lastPinchDistance) {
                    zoomDir *= -1;
                }

                Camera stripCam = CameraManager.GetInstance().GetStripCamera();
                stripCam.orthographicSize = Mathf.Clamp(stripCam.orthographicSize + (diff* zoomDir), minCamOrtho, maxCamOrtho);
                Camera stripEffCam = CameraManager.GetInstance().GetStripEffectsCamera();
                // Update later overwrites this with the strip camera's size, since that size just
                // changed.
                stripEffCam.orthographicSize = Mathf.Clamp(stripCam.orthographicSize + (diff * zoomDir), minCamOrtho, maxCamOrtho);

                lastPinchDistance = newPinchDistance;

            }
        }
    }

    private float GetDistanceBetweenFingers() {
        Vector2 touch1 = Input.GetTouch(0).position;
        Vector2 touch2 = Input.GetTouch(1).position;
        float distance = Vector2.Distance(touch1, touch2);
        return distance;
    }

    private float GetModScale() {
        Camera stripCam = CameraManager.GetInstance().GetStripCamera();
        // Example: orthographic size 800 with minCamOrtho 640 gives 1.25, widening the bounds
        // buffer as the view zooms out.
        float minScale = stripCam.orthographicSize / minCamOrtho;
        return minScale;
    }

    //Dont stray too far
    protected override Vector3 ConstrainDestination(Vector3 dest) {

        float handTreeViewSize = 450f;
        float modScale = GetModScale();
        
        // Keeps x/2 - y between -mapConstrainWidth and mapConstrainWidth + fudge; e.g. width 1000,
        // fudge 800, x 0, y -2000 gives 2000 > 1800, so y becomes -1800.
        float constrainWidth = ((dest.x / 2f) - dest.y);
        if (constrainWidth > mapConstrainWidth + upperMapConstraintFudgeNumber) {
            dest.y = (dest.x / 2f) - mapConstrainWidth - upperMapConstraintFudgeNumber;
        } else if (constrainWidth < -mapConstrainWidth) {
            dest.y = (dest.x / 2f) + mapConstrainWidth;
        }

        if (parentViewController != null) {
            // Dividing by the anchor's x scale turns the fixed 450 into anchor-local units.
            float buffer = (handTreeViewSize / GetAnchorScale());
            Vector3 upper = mapTransform.InverseTransformPoint(parentViewController.viewAnchors.upperRight.transform.position);
            MAX_X = upper.x + (buffer * modScale);
            MAX_Y = upper.y + (buffer * modScale);

            Vector3 lower = mapTransform.InverseTransformPoint(parentViewController.viewAnchors.lowerLeft.transform.position);
            // The lower-left bounds get a wider margin than the upper-right: 2.5x the buffer on x
            // and 2x on y.
            MIN_X = lower.x - (buffer * 2.5f * modScale);
            MIN_Y = lower.y - (buffer * 2.0f * modScale);

        }

        return dest;

    }

    public IEnumerator zoomCamInToDot()
    {
        Camera stripCam = CameraManager.GetInstance().GetStripCamera();
        float startSize = stripCam.orthographicSize;
        var accum = 0f;
        while(accum < 1f)
        {
            stripCam.orthographicSize = Mathf.SmoothStep(startSize, minCamOrtho, accum);
            // Stepping by twice deltaTime finishes the ease in about half a second, independent of
            // frame rate.
            accum += Time.deltaTime * 2f;
            yield return null;
        }
    }

    public IEnumerator zoomOutToMax()
    {
        Camera stripCam = CameraManager.GetInstance().GetStripCamera();
        float startSize = stripCam.orthographicSize;
        var accum = 0f;
        while (accum < 1f)
        {
            stripCam.orthographicSize = Mathf.SmoothStep(startSize, maxCamOrtho, accum);
            accum += Time.deltaTime * 2f;
            yield return null;
        }
    }

}
