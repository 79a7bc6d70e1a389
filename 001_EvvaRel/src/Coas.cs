using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Moves this object by easing it toward a child "Carrot" every frame, while a "Stick" under
/// ObjectHolder picks random headings the object turns toward. Bumpers call PushDirection to send
/// it sideways and then back it up.
/// </summary>
public class Coas : MonoBehaviour
{
	GameObject piggy;
	GameObject stick;
	GameObject carrot;
		
	GameObject objHolder; 	//Name this object ObjectHolder
							//place this object in the hierarchy so that it is in line with your bonus overlay.
							//the piggy will be placed at the end of this object, so set its z value accordingly.
							
	Collider piggyCollider; //Collider for the piggy
	Rigidbody piggyRB;		//RigidBody for the piggy
	
	bool moving;			//See if the piggy is moving
	bool adjusting;			//See if we are adjusting the movements
	
	public float speed         = 10;	//basically the speed of your piggy.  move the carrot closer to the piggy to slow down the piggy.
	
	public Vector3 minRotation = new Vector3(0, 0, -360);		//the min rotation is how far, on the z axis, you would like your stick to move
																//from its starting position (should be 0, 0, 0)
	public Vector3 maxRotation = new Vector3(0, 0, 360);		//same as above max, but the maximum distance this can rotate. 
	
	public float minRotationDuration  = 1;	//The minimum duration time after the stick has started moving in a different direction
	public float maxRotationDuration  = 3;	//the max amount of time the stick can move in a different direction

	public float bumperWaitTime = 1;		//Once the pig has collided with the bumper, how much time does it wait before it starts backing up
	public float backingUpSpeed     = 10;	//The speed at which the backup will carry the piggy
	public float backingUpTime      = 0.5f;	//The amount of time the pig will back up before changing direction
	public bool BounceLeftOrRightOnCollision = true;	//Do you want the pig to bounce left or right while they are backing up?
	
	void OnEnable()
	{
		moving = false;
		adjusting = false;
		
		// An existing ObjectHolder is reused, so every instance parents its stick under the same
		// object.
		if(GameObject.Find("ObjectHolder") != null)
		{
			objHolder = GameObject.Find("ObjectHolder");
		}
		else
		{
			objHolder = new GameObject();
			objHolder.name = "ObjectHolder";
			objHolder.transform.localPosition = Vector3.zero;
		}

		piggy = this.gameObject;
		stick = new GameObject();
		stick.name = "Stick";
		stick.transform.localPosition = Vector3.zero;
		// The stick is not a child of the piggy, so turning the piggy never rotates the stick.
		stick.transform.parent = objHolder.transform;
		carrot = new GameObject();
		carrot.name = "Carrot";
		carrot.transform.parent = piggy.transform;
		// Because the lerp below moves a DeltaTime fraction of the remaining gap, and the carrot
		// moves along with the piggy, speed works out as units per second. For example, speed 10
		// at 60 fps moves about 0.17 units per frame.
		carrot.transform.localPosition = new Vector3(0, speed, 0);
		carrot.transform.localRotation = Quaternion.identity;

		if(piggy.GetComponent<Collider>() == null)
		{
			piggy.AddComponent<BoxCollider>();
			piggyCollider = piggy.GetComponent<BoxCollider>();
			piggyCollider.enabled = true;
		}
		else
		{
			piggyCollider = piggy.GetComponent<Collider>();
		}
		
		piggyCollider.isTrigger = false;
		
		if(piggy.GetComponent<Rigidbody>() == null)
		{
			piggy.AddComponent<Rigidbody>();
			piggyRB = piggy.GetComponent<Rigidbody>();
		}
		else
		{
			piggyRB = piggy.GetComponent<Rigidbody>();
		}
		
		// Gravity is off so the piggy moves only by the carrot lerp. Continuous detection keeps
		// quick moves from passing through bumpers.
		piggyRB.useGravity = false;
		piggyRB.angularDrag = 0;
		piggyRB.collisionDetectionMode = CollisionDetectionMode.Continuous;
		
		// Coroutines are started by name because StopCoroutine(string) only stops coroutines that
		// were started by name.
		StartCoroutine("PiggyMoveForward");
	}
	
	
	void OnDisable()
	{
		DestroyObject(stick);
		DestroyObject(carrot);
		//reset
		
		StopCoroutine("PiggyMoveBackward");
		StopCoroutine("PiggyMoveForward");
		StopCoroutine("PiggyChaseTheStick");
	}
	
	void Update()
	{
		// A new heading is picked whenever the last turn has finished and no bumper reaction is
		// running.
		if(moving == false && adjusting == false)
		{			
			StopCoroutine("PiggyChaseTheStick");
			StartCoroutine("PiggyChaseTheStick");
			
			moving = true;
		}
	}
	
	IEnumerator PiggyMoveForward()
	{
		StopCoroutine("PiggyChaseTheStick");
		StartCoroutine("PiggyChaseTheStick");
		moving = true;
		carrot.transform.localPosition = new Vector3(0, speed, 0);
		
		while(true)
		{
			
			
			Vector3 carrotPos = carrot.transform.position;
			Vector3 piggyPos = piggy.transform.position;
			
			piggy.transform.position = Vector3.Lerp(piggyPos, carrotPos, TimeManager.GetInstance().DeltaTime);
			
			if(adjusting)
			{
				// Set by coPushDirection. This hands control to the bump sequence.
				break;
			}
			
			yield return null;
		}
	}
	
	IEnumerator PiggyMoveBackward()
	{
		float timeIncrement = 0;
		//Wait before you start backing up
		while(true)
		{
			timeIncrement += TimeManager.GetInstance().DeltaTime;
			
			if(timeIncrement >= bumperWaitTime)
			{
				break;
			}
			
			yield return null;
		}
		
		StopCoroutine("PiggyChaseTheStick");
		StartCoroutine("PiggyChaseTheStick");
		moving = true;
		
		if(BounceLeftOrRightOnCollision)
		{
			// The int overload excludes the max value, so this returns only -1 or 0, each about
			// half the time.
			float randBounce = UnityEngine.Random.Range(-1, 1);
			// The sideways shift is half the backing speed. For example, 10 gives a carrot at (±5,
			// -10).
			float newDir	 = backingUpSpeed / 2;
			if(randBounce >= 0)
			{
				carrot.transform.localPosition = new Vector3(newDir, -backingUpSpeed, 0);	
			}
			else
			{
				carrot.transform.localPosition = new Vector3(-newDir, -backingUpSpeed, 0);
			}
		}
		else
		{
			carrot.transform.localPosition = new Vector3(0, -backingUpSpeed, 0);
		}
		
		while(true)
		{
			Vector3 carrotPos = carrot.transform.position;
			Vector3 piggyPos = piggy.transform.position;
			
			piggy.transform.position = Vector3.Lerp(piggyPos, carrotPos, TimeManager.GetInstance().DeltaTime);
			
			// Cleared by coAdjustDirection once the back-up time has passed.
			if(!adjusting)
			{
				break;
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Rotates the stick to a random angle inside the min/max range per axis. Then it turns the
	/// piggy toward that angle over a random duration from minRotationDuration to
	/// maxRotationDuration.
	/// </summary>
	IEnumerator PiggyChaseTheStick()
	{
		float duration = UnityEngine.Random.Range(minRotationDuration, maxRotationDuration);
		float randStartRotationOffsetX = UnityEngine.Random.Range(minRotation.x, maxRotation.x);
		float randStartRotationOffsetY = UnityEngine.Random.Range(minRotation.y, maxRotation.y);
		float randStartRotationOffsetZ = UnityEngine.Random.Range(minRotation.z, maxRotation.z);
		
		Quaternion startRotation	   = Quaternion.Euler(randStartRotationOffsetX, randStartRotationOffsetY, randStartRotationOffsetZ);		
		stick.transform.localRotation  = startRotation;
		
		float elapsedTime              = 0;
		// This is a world rotation, so any rotation on ObjectHolder is included.
		Quaternion rotationFinal	   = stick.transform.rotation; 
		
		Quaternion beginRotation 	   = piggy.transform.rotation;
			
		while (elapsedTime < duration)
		{	
			float t = elapsedTime / duration;
			// Smoothstep 3t²-2t³ gives an ease-in and ease-out. For example, t = 0.25 gives 0.156
			// and t = 0.5 gives 0.5.
			t = t * t * (3f - 2f * t);
			piggy.transform.rotation = Quaternion.Lerp(beginRotation, rotationFinal, t);
			elapsedTime += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}
		
		// Lets Update start the next heading.
		moving = false;
		yield return null;
	}
	
	public IEnumerator coAdjustDirection()
	{
		yield return null;
		StartCoroutine("PiggyMoveBackward");
		// With the defaults, 0.5 + 1 gives 1.5 s of scaled time before the forward motion resumes.
		yield return new WaitForSeconds(backingUpTime + bumperWaitTime);
		adjusting = false;

		StopCoroutine("PiggyMoveBackward");
		yield return null;
		StartCoroutine("PiggyMoveForward");
		//one must stop the pig going backwards before we move phrogi forward again
	}
	
	/// <summary>
	/// Stops every motion routine first so that only one routine lerps the piggy at a time.
	/// </summary>
	public void PushDirection()
	{
		StopCoroutine("PiggyChaseTheStick");
		StopCoroutine("coPushDirection");
		StopCoroutine("coAdjustDirection");
		StopCoroutine("PiggyMoveForward");
		StopCoroutine("PiggyMoveBackward");
		StartCoroutine("coPushDirection");
	}
	
	public IEnumerator coPushDirection()
	{
		adjusting = true;
		
		float speedUp = speed * 1.5f;
		// Gives -1 or 0. The carrot goes 1.5 × speed to one side. For example, speed 10 gives
		// (±15, 10).
		float    randAngle    = UnityEngine.Random.Range(-1, 1);
		
        if(randAngle < 0)
		{
			carrot.transform.localPosition = new Vector3(speedUp, speed, 0);
		}
		else
		{
			carrot.transform.localPosition = new Vector3(-speedUp, speed, 0);	
		}
		
		Vector3 carrotPos = carrot.transform.position;
		Vector3 piggyPos = piggy.transform.position;
			
		// A single one-frame nudge before the back-up sequence starts.
		piggy.transform.position = Vector3.Lerp(piggyPos, carrotPos, TimeManager.GetInstance().DeltaTime);

		yield return null;
		
		// Started by name so that a new PushDirection can stop it.
		StartCoroutine("coAdjustDirection");
	}
}
