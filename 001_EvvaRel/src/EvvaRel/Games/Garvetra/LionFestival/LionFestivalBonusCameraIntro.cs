/*
 * Plays a three-phase camera intro on a fixed schedule: a fast forward truck, then a rotation of
 * this object, then a slower truck. Each phase is a coroutine that sets its flag for 1.5 seconds
 * and then starts the next one. Update applies the first flag it finds set and returns, so at most
 * one phase moves per frame.
 */
using UnityEngine;
using System.Collections;

namespace EvvaRel.Games.Garvetra.LionFestival
{
public class LionFestivalBonusCameraIntro : MonoBehaviour
{
    private GameObject cameraObject;
    private bool truckInOne;
    private bool rotateAround;
    private bool truckInTwo;

    void Start()
    {
        // Moves the scene object named Camera, while the rotation phase turns this component's own
        // transform.
        this.cameraObject = GameObject.Find("Camera");
        StartCoroutine(TruckInBeginning());
    }

    void Update()
    {
        //Truck in 1
        if(this.truckInOne)
        {
            // At 600 units per second for 1.5 seconds the camera moves about 900 units along its
            // forward axis.
            cameraObject.transform.Translate (Vector3.forward * (Time.deltaTime * 600f));
            return; //Only do this animation per frame
        }
        
        //Rotate around
        if(this.rotateAround)
        {
			// Spins 79.5 degrees per second about the local up axis and tilts 20 degrees per
			// second about world right, about 119 and 30 degrees over the phase.
			transform.Rotate(Vector3.up * (Time.deltaTime * 79.5f));
			transform.Rotate(Vector3.right * (Time.deltaTime * 20f), Space.World);
			return; //Only do this animation per frame
        }
        
        //Truck in 2
        if(this.truckInTwo)
        {
            cameraObject.transform.Translate (Vector3.forward * (Time.deltaTime * 500f));
            return; //Only do this animation per frame
        }
    }
    
    IEnumerator TruckInBeginning()
    {
        truckInOne = true;
        yield return new WaitForSeconds(1.5f);
        truckInOne = false;
        StartCoroutine(RotateAroundMid());
    }
    
    IEnumerator RotateAroundMid()
    {
        rotateAround = true;
        yield return new WaitForSeconds(1.5f);
        // Snaps to fixed angles when the rotation ends, so the last truck starts from the same
        // heading whatever the frame timing was.
        transform.eulerAngles = new Vector3(-14.47f, 116.565f, 26.565f);
        rotateAround = false;
        StartCoroutine(TruckInEnd());
    }
    
    IEnumerator TruckInEnd()
    {
        truckInTwo = true;
        yield return new WaitForSeconds(1.5f);
        truckInTwo = false;
    }
}
}
