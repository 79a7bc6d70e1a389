/*
 * Shakes up to four cameras while the RUMBLE flag is set, using short coroutine legs that each
 * slide the cameras toward a new random offset from the positions recorded in Start. RumbleCamera
 * clears rumbling when it finishes, and Update starts a new leg whenever rumbling is false, so
 * legs follow one another until RUMBLE goes false. ResetCameraPositions then eases the cameras
 * back and snaps all four home. systemSwitch is cleared in OnDisable, which makes any running loop
 * snap the cameras home and stop. The cameras come from CameraManager and from scene objects found
 * by name.
 */
using UnityEngine;
using System.Collections;

public class EffectsRumbleCamera : MonoBehaviour
{
    //makes the camera rumble
    [Space(10)]
    public bool RUMBLE;

    [Space(10)]
    public float intensity = 10f;
    /// <summary>
    /// Each leg lasts 1 / magnitude seconds: 1 gives one second and 4 gives a quarter second.
    /// </summary>
    public float magnitude = 1f;

    public bool rumbleDialogCamera;
    public bool rumbleUICamera;
    public bool rumbleEffectsCamera;

    public bool rumbleMainCamera = true;

    [Space(10)]
    public bool rumbleOnlyIn2d = true;

    private Vector3 randAmount;
    /// <summary>
    /// True while a shake leg is running; Update only starts a new leg when it is false.
    /// </summary>
    private bool rumbling = true;
    /// <summary>
    /// Stays true across legs until RUMBLE is cleared, so the return-home branch fires once per
    /// off-switch.
    /// </summary>
    private bool rumbleActive;
    private bool systemSwitch;
    private GameObject mainCam;
    private GameObject dialogCam;
    private GameObject uiCam;
    private GameObject effectsCam;
    /// <summary>
    /// Home positions recorded once in Start. Every offset and reset is measured from these, so a
    /// reset undoes any other move made to a camera after Start.
    /// </summary>
    private Vector3 mainCamOrigPos;
    private Vector3 dialogCamOrigPos;
    private Vector3 uiCamOrigPos;
    private Vector3 effectsCamOrigPos;

    // Use this for initialization
    void Start()
    {
        systemSwitch = true;
        mainCam = CameraManager.GetInstance().GetMainCamera().gameObject;
        mainCamOrigPos = mainCam.transform.position;

        dialogCam = CameraManager.GetInstance().GetDialogCamera().gameObject;
        dialogCamOrigPos = dialogCam.transform.position;

        // The UI and effects cameras are looked up by scene object name, so objects with exactly
        // these names must exist when Start runs.
        uiCam = GameObject.Find("UICamera").gameObject;
        uiCamOrigPos = uiCam.transform.position;

        effectsCam = GameObject.Find("EffectsCamera").gameObject;
        effectsCamOrigPos = effectsCam.transform.position;

        // Cleared so the first Update with RUMBLE set starts a leg.
        rumbling = false;
    }

    void OnEnable()
    {
        systemSwitch = true;
    }

    void OnDisable()
    {
        systemSwitch = false;
        rumbling = false;
        mainCam.transform.position = mainCamOrigPos;
        dialogCam.transform.position = dialogCamOrigPos;
        uiCam.transform.position = uiCamOrigPos;
        effectsCam.transform.position = effectsCamOrigPos;
    }

    // Update is called once per frame
    void Update()
    {
        if (!rumbling && RUMBLE == true && systemSwitch == true)
        {
            // Coroutines are stopped by the same string name they were started with. This cuts off
            // a return-home in progress, and shaking resumes from the cameras' current positions.
            StopCoroutine("ResetCameraPositions");
            StartCoroutine("RumbleCamera");
            rumbling = true;
            rumbleActive = true;
        }
        // Cannot fire on the same frame as the block above, since it needs RUMBLE false.
        if (rumbleActive == true && RUMBLE == false && systemSwitch == true)
        {
            StopCoroutine("RumbleCamera");
            StartCoroutine("ResetCameraPositions");

            rumbling = false;
            rumbleActive = false;
        }
    }

    protected IEnumerator RumbleCamera()
    {
        rumbling = true;

        float amount = intensity;
        float rumbleTime = 0f;

        // With magnitude zero or below, the leg ends at once without moving any camera.
        if (magnitude > 0)
        {
            rumbleTime = 1f / magnitude;

            randAmount = GetRandomVector(amount);

            // Each leg starts where the previous one stopped rather than at home, which keeps the
            // motion continuous.
            Vector3 startPositionMainCam = mainCam.transform.position;
            Vector3 startPositionDialogCam = dialogCam.transform.position;
            Vector3 startPositionUICam = uiCam.transform.position;
            Vector3 startPositionEffectsCam = effectsCam.transform.position;

            // Every camera gets the same random offset, so they shake together.
            Vector3 endPositionMainCam = mainCamOrigPos + randAmount;
            Vector3 endPositionDialogCam = dialogCamOrigPos + randAmount;
            Vector3 endPositionUICam = uiCamOrigPos + randAmount;
            Vector3 endPositionEffectsCam = effectsCamOrigPos + randAmount;

            if (rumbleOnlyIn2d == true)
            {
                endPositionMainCam.z = mainCamOrigPos.z;
                endPositionDialogCam.z = dialogCamOrigPos.z;
                endPositionUICam.z = uiCamOrigPos.z;
                endPositionEffectsCam.z = effectsCamOrigPos.z;
            }

            float elapsedTime = 0.0f;

            while (elapsedTime < rumbleTime)
            {
                // systemSwitch is set false by OnDisable; all cameras snap home and the leg ends.
                if (systemSwitch == false)
                {
                    mainCam.transform.position = mainCamOrigPos;
                    dialogCam.transform.position = dialogCamOrigPos;
                    uiCam.transform.position = uiCamOrigPos;
                    effectsCam.transform.position = effectsCamOrigPos;

                    elapsedTime = 0f;
                    break;
                }

                // t stays below 1, so a leg ends just short of its end position and the next leg
                // continues from there.
                float t = elapsedTime / rumbleTime;

                if (rumbleMainCamera == true)
                {
                    mainCam.transform.position = (Vector3.Lerp(startPositionMainCam, endPositionMainCam, t));
                }

                if (rumbleDialogCamera == true)
                {
                    dialogCam.transform.position = (Vector3.Lerp(startPositionDialogCam, endPositionDialogCam, t));
                }

                if (rumbleUICamera == true)
                {
                    uiCam.transform.position = (Vector3.Lerp(startPositionUICam, endPositionUICam, t));
                }

                if (rumbleEffectsCamera == true)
                {
                    effectsCam.transform.position = (Vector3.Lerp(startPositionEffectsCam, endPositionEffectsCam, t));
                }
                elapsedTime += Time.deltaTime;
                yield return null;
            }
        }

        rumbling = false;
    }

    protected IEnumerator ResetCameraPositions()
    {
        float rumbleTime = 1f / magnitude;
        float elapsedTime = 0.0f;
        Vector3 startPositionMainCam = mainCam.transform.position;
        Vector3 startPositionDialogCam = dialogCam.transform.position;
        Vector3 startPositionUICam = uiCam.transform.position;
        Vector3 startPositionEffectsCam = effectsCam.transform.position;

        while (elapsedTime < rumbleTime)
        {
            if (systemSwitch == false)
            {
                mainCam.transform.position = mainCamOrigPos;
                dialogCam.transform.position = dialogCamOrigPos;
                uiCam.transform.position = uiCamOrigPos;
                effectsCam.transform.position = effectsCamOrigPos;

                elapsedTime = 0f;
                break;
            }

            float t = elapsedTime / rumbleTime;

            if (rumbleMainCamera == true)
            {
                mainCam.transform.position = (Vector3.Lerp(startPositionMainCam, mainCamOrigPos, t));
            }

            if (rumbleDialogCamera == true)
            {
                dialogCam.transform.position = (Vector3.Lerp(startPositionDialogCam, dialogCamOrigPos, t));
            }

            if (rumbleUICamera == true)
            {
                uiCam.transform.position = (Vector3.Lerp(startPositionUICam, uiCamOrigPos, t));
            }

            if (rumbleEffectsCamera == true)
            {
                effectsCam.transform.position = (Vector3.Lerp(startPositionEffectsCam, effectsCamOrigPos, t));
            }
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The final snap covers all four cameras, including any whose rumble flag is off.
        mainCam.transform.position = mainCamOrigPos;
        dialogCam.transform.position = dialogCamOrigPos;
        uiCam.transform.position = uiCamOrigPos;
        effectsCam.transform.position = effectsCamOrigPos;
    }

    protected Vector3 GetRandomVector(float amount)
    {
        // Each axis is drawn on its own, so the offset lies in a cube rather than a sphere; z is
        // dropped later when rumbleOnlyIn2d is set.
        Vector3 r = new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), Random.Range(-amount, amount));
        return r;
    }
}
