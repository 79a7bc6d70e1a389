/*
 * Flies a reward object (a doober) from its spawn point to a meter along an 8-point Bezier path,
 * then plays a burst effect there and destroys the object. InitParams shifts the start 120 units
 * right, builds the control points and starts MoveToPosition. MoveToPosition starts the ship
 * squash-and-stretch, waits 1.4 s and then moves the object each frame. A Popsicle passed in has
 * waitForSpin held true until the flight ends.
 */
using UnityEngine;
using System.Collections;
using EvvaRel.Framework;
using System;
using System.Collections.Generic;

namespace EvvaRel.Games.CrystalPlanet {
	class CPDooberFlyScript : DooberFlyScript 
	{
		/// <summary>
		/// ControlTime is (now - startTime - startDelay)/flyTime; once it passes 1, the object is
		/// pinned to Destination.
		/// </summary>
		public float flyTime = 20f;
		protected float startTime;

		float startDelay = 1f;
		public bool orientDoober;
		
		protected List<Vector3> cp;
		private bool hasCreatedHitEffect = false;
		GameObject ship;

		// Use this for initialization
		public void Start () 
		{
			startTime = Time.time;
		}

		public override void InitParams (Vector3 pos, Vector3 dest, Vector3 offset, GameObject meterBurstPrefab, Popsicle popsicle=null) 
		{
			if (popsicle != null)
			{
				CurrentPopsicle = popsicle;
				CurrentPopsicle.waitForSpin = true;
			}
			MeterBurstPrefab = meterBurstPrefab;
			transform.position = pos + offset + (Vector3.right*120);
			Destination = dest;
			
			// a+b is the x/y offset to the destination, so cp[7] lands on the destination's x and
			// y while keeping the start z.
			Vector3 a = Vector3.right*(Destination-transform.position).x;
			Vector3 b = Vector3.up*(Destination-transform.position).y;
			
			cp = new List<Vector3>();
			for (int i = 0; i < 8; i++) 
			{
				cp.Add(transform.position);
			}

			cp[7] += a+b;
			// These offsets are in world units around the start and end points and make the path
			// loop up and to the left; for example, cp[4] sits 360 units left of the start.
			cp[1] = cp[0] + new Vector3(-5,450);
			cp[2] = cp[0] + new Vector3(-65,300);
			cp[3] = cp[2] + new Vector3(-250,-225);
			cp[4] = cp[0] + new Vector3(-360,0);
			cp[5] = cp[7] + new Vector3(50,-250);
			cp[6] = cp[7] + new Vector3(15,-100);
			
			// A time of 0.2, with elapsed time growing by deltaTime/6, makes the flight last about
			// 1.2 s after the 1.4 s wait.
			StartCoroutine(MoveToPosition(gameObject, Destination, 20f/100, meterBurstPrefab));
		}

		public override IEnumerator MoveToPosition(GameObject target, Vector3 newPosition, float time, GameObject meterBurstPrefab) 
		{
			float elapsedTime = 0;
			// The object keeps its own z so it stays on the same depth layer as it moves.
			newPosition = new Vector3(newPosition.x, newPosition.y, target.transform.position.z);  

			StartCoroutine(shipMorph ());
			yield return new WaitForSeconds(1.4f);

			float DeltaT = 0;
			while (elapsedTime < time)
			{
				DeltaT = elapsedTime/time;
				float ControlTime = (Time.time - startTime - startDelay)/flyTime;
				// Squaring eases the flight in: halfway through the time, the object is only a
				// quarter of the way along the curve.
				float BezierTime = (float) Math.Pow(DeltaT, 2);

				if(ControlTime<=1 && cp.Count>=8)
					transform.position = BezierCurve.Bezier8(cp[0],
					                                         cp[1],
					                                         cp[2],
					                                         cp[3],
					                                         cp[4],
					                                         cp[5],
					                                         cp[6],
					                                         cp[7],
					                                         BezierTime);
					else
					transform.position = Destination;
				
				if(ControlTime<=1)
				{
					// A point 0.02 further along the curve gives the direction of travel, and its
					// in-plane perpendicular serves as the up vector that turns the sprite to face
					// its heading.
					Vector3 FlyForwardPos = BezierCurve.Bezier8(cp[0],
					                                            cp[1],
					                                            cp[2],
					                                            cp[3],
					                                            cp[4],
					                                            cp[5],
					                                            cp[6],
					                                            cp[7],
					                                            BezierTime+0.02f);
					Vector3 FlyDirection = FlyForwardPos - transform.position;
					Vector3 Up = new Vector3(FlyDirection.y,-FlyDirection.x, FlyDirection.z);

					if(orientDoober)
						transform.LookAt(transform.position+Vector3.forward,Up);
				}
				
				elapsedTime += Time.deltaTime/6f;
				yield return new WaitForEndOfFrame();
			}
			
			if (elapsedTime >= time)
			{
				if (!hasCreatedHitEffect) 
				{
					// hasCreatedHitEffect limits the burst to one, and registering it with the
					// clear list lets the win-celebration cleanup remove it.
					GameObject fx = Instantiate(MeterBurstPrefab);
					fx.transform.position = Destination;
					hasCreatedHitEffect = true;
					SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(fx);

					Destroy(gameObject);
					if (CurrentPopsicle != null)
					{
						CurrentPopsicle.waitForSpin = false;
					}
					Destroy(target);
				}
				gameObject.SetActive(false);
				if (CurrentPopsicle != null)
				{
					CurrentPopsicle.waitForSpin = false;
				}
			}
		}

		/// <summary>
		/// After a 1 s delay the ship squashes, then stretches while sliding back, then settles to
		/// unit scale at its rest position over 0.35 s.
		/// </summary>
		private IEnumerator shipMorph () {
			ship = transform.FindChild ("Ship").gameObject;
			Vector3 ShipScale1 = new Vector3 (1f, 0.45f, 1f);
			Vector3 ShipScale2 = new Vector3 (1f, 1.35f, 1f);
			Vector3 ShipScale3 = new Vector3 (1f, 1f, 1f);
			
			Vector3 ShipPosition1 = new Vector3 (-42.0f, -4.5f, -1.0f);
			Vector3 ShipPosition2 = new Vector3 (-140.0f, -4.5f, -1.0f);
			Vector3 ShipPosition3 = new Vector3 (0f, -4.5f, -1.0f);
			yield return new WaitForSeconds(1f);
			
			ship.transform.scaleTo (0.1f, ShipScale1);
			ship.transform.localPositionTo (0.1f, ShipPosition1);
			yield return new WaitForSeconds (0.35f);
			
			ship.transform.scaleTo (0.1f, ShipScale2);
			ship.transform.localPositionTo (0.1f, ShipPosition2);
			yield return new WaitForSeconds (0.15f);
			
			ship.transform.scaleTo (0.35f, ShipScale3);
			ship.transform.localPositionTo (0.35f, ShipPosition3);
		}
	}
}
