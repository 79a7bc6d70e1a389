/*
 * Passes every collision on this object to the Coas component on the assigned piggy, whose
 * PushDirection stops that piggy's movement coroutines and starts a sideways push.
 */
using UnityEngine;

public class CoasBumper : MonoBehaviour 
{
	public GameObject piggy;
	GameObject bumper;
	Collider bumperCollider;
		
	Coas coas;

	void Start()
	{
		bumper = this.gameObject;
		
		if(bumper.GetComponent<Collider>() == null)
		{
			Debug.Log("WARNING: ADD A COLLIDER TO THIS OBJECT TO ALLOW THE BUMPER TO WORK");
		}
		else
		{
			bumperCollider = bumper.GetComponent<Collider>();
		}
		
		// The collider is made solid, not a trigger, so OnCollisionEnter fires.
		bumperCollider.isTrigger = false;
		
		if(piggy != null)
		{
			coas = piggy.GetComponent<Coas>();
		}
		else
		{
			Debug.Log("WARNING: THE PUBLIC GAMEOBJECT 'piggy' CANNOT BE NULL. APPLY THE GAMEOBJECT 'piggy' TO ALL COLLIDERS");
		}
	}
	
	void OnCollisionEnter(Collision other)
	{
		coas.PushDirection();
	}

}
