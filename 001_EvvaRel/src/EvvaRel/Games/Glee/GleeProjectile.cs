/*
 * Flies a projectile in two phases and reports how it ends. Throw picks a random start, a raised
 * apogee and a destination, then RunTrajectory chains the climb, the homing descent and, without a
 * hit, the removal. While it descends toward a dancing Musketeer, Update tests the distance on the
 * ground plane each frame and reports a hit to the controller; SetSwiped reports a swipe instead.
 * The collided flag is shared by both paths and the coroutines, and stops homing and the removal
 * report once set. RemoveCollidedWatermelon and RemoveCollidedTomato animate the pieces after
 * impact and then deactivate the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace EvvaRel.Games.Glee
{
	//=================================================================================
	//=================================================================================
	[ExecuteInEditMode]
	public class GleeProjectile : MonoBehaviour
	{
		/// <summary>
		/// Seconds the climb lasts: Throw divides the start-to-apogee distance by it, and the last
		/// 0.4 s of the climb make the projectile swipeable.
		/// </summary>
		protected const float timeToApogee = 0.8f;
		/// <summary>
		/// Used both as the random range added to the apogee height (600 to 800) and as the height
		/// added above a dancing target while homing.
		/// </summary>
		protected const float yTargetOffset = 200f;
		/// <summary>
		/// The descent loop runs while the projectile's z is below destinationPos.z, so moving the
		/// destination z here makes it fly on past the target.
		/// </summary>
		protected const float zOutOfScene = 4000f;
		public GameObject mainModel;
		public GameObject subModel1;
		public GameObject subModel2;
		public ProjectileType type = ProjectileType.NONE;
		protected int chipValue;
		protected int wave;
		protected int drop;
		protected GleeSwipeBonusProjectileController projController;
		protected GameObject target;
		protected bool collideAble;
		/// <summary>
		/// swipeAble turns on late in the climb; collided is set by a hit or a swipe and then
		/// blocks swiping, homing and the removal report.
		/// </summary>
		protected bool swipeAble;
		protected bool collided;
		protected Vector3 destinationPos;
		protected Vector3 startPos;
		protected Vector3 apogeePos;
		/// <summary>
		/// Unit climb direction, which the descent starts from before blending toward the
		/// destination.
		/// </summary>
		protected Vector3 speedVector;
		protected float speed;
		protected Vector3 eulerSpeeds;

		//===============================================
		public GleeProjectile()
		{
			;
		}

		//===============================================
		private void Start()
		{
			// Per-axis spin rates in degrees per second, random within a per-type range; a tomato
			// axis gets 380 to 940, for example.
			if ( type == ProjectileType.TOMATO )
			{
				this.eulerSpeeds = new Vector3( 380.0f + UnityEngine.Random.value * 560.0f, 380.0f + UnityEngine.Random.value * 560.0f, 380.0f + UnityEngine.Random.value * 560.0f );
			}
			else if ( type == ProjectileType.WATERMELON )
			{
				this.eulerSpeeds = new Vector3( 280.0f + UnityEngine.Random.value * 360.0f, 380.0f + UnityEngine.Random.value * 560.0f, 180.0f + UnityEngine.Random.value * 160.0f );
			}
			else
			{
				this.eulerSpeeds = new Vector3( 380.0f + UnityEngine.Random.value * 160.0f, 180.0f + UnityEngine.Random.value * 160.0f, 280.0f + UnityEngine.Random.value * 360.0f );
			}
		}

		//===============================================
		private void Update()
		{
			// Nothing to test before Throw, and a throw without a target is never checked for
			// collision.
			if ( target == null )
			{
				return;
			}

			// collideAble is only set by the descent toward a target.
			if ( collideAble )
			{
				if ( target.GetComponent<Musketeer>().GetAnimState() == AnimState.DANCE )
				{
					// The height difference is zeroed, so only ground-plane distance counts; under
					// 120 units is a hit.
					Vector3 pt = target.transform.localPosition - transform.localPosition;
					pt.y = 0;
					if ( pt.magnitude < 120f )
					{
						// Clearing the flags before reporting makes the hit fire once; collided
						// also ends the descent on its next frame and suppresses the removal
						// report.
						this.collided = true;
						Trace.TraceInformation( "Collided with musketeer" );
						this.collideAble = false;
						this.swipeAble = false;
						projController.ProjectileCollidedWithTarget( this );
					}
				}
			}
		}

		//================================================
		public void SetChipValue( int v )
		{
			this.chipValue = v;
		}
		//===============================================
		public int GetChipValue()
		{
			return chipValue;
		}
		//===============================================
		public void SetWave( int v )
		{
			this.wave = v;
		}
		//===============================================
		public int GetWave()
		{
			return wave;
		}
		//===============================================
		public void SetDrop( int v )
		{
			this.drop = v;
		}
		//===============================================
		public int GetDrop()
		{
			return drop;
		}
		//===============================================
		public GameObject GetTarget()
		{
			return target;
		}
		//===============================================
		public void SetControllers( GleeSwipeBonusProjectileController proj )
		{
			this.projController = proj;
		}
		//=================================================

		public void Throw( GameObject targ )
		{
			// Both flags start off for each throw; the climb turns swipeAble on and the descent
			// turns collideAble on.
			this.collideAble = false;
			this.swipeAble = false;

			this.gameObject.SetActive( true );

			target = targ;

			// Without a target it aims at a random point behind the scene (x -1000 to 1000, y 300
			// to 700, z at zOutOfScene) and just flies off.
			if ( target == null )
			{
				this.destinationPos = new Vector3( -1000.0f + UnityEngine.Random.value * 2000.0f, 300.0f + UnityEngine.Random.value * 400.0f, zOutOfScene );
			}
			else
			{
				this.destinationPos = target.transform.localPosition;
				this.destinationPos.y = 110.0f;
			}

			// Random start across the front on the ground: x -900 to 900, y 0, z -760.
			this.startPos = new Vector3( -900.0f + UnityEngine.Random.value * 1800.0f, 0.0f, -760.0f );
			this.transform.localPosition = this.startPos;

			apogeePos = startPos;
			apogeePos.z = -250.0f + UnityEngine.Random.value * 100.0f;
			apogeePos.y = 600.0f + UnityEngine.Random.value * yTargetOffset;   
			// The apogee sits midway in x; a start at x -400 and a destination at 200 give an
			// apogee at x -100.
			apogeePos.x = (this.startPos.x + this.destinationPos.x)*0.5f;    

			this.speedVector = apogeePos - startPos;
			// Speed makes the climb take timeToApogee; a 1000-unit climb gives 1250 units per
			// second.
			this.speed = this.speedVector.magnitude / timeToApogee;
			this.speedVector.Normalize();

			StartCoroutine( RunTrajectory() );
		}

		//=================================================
		protected IEnumerator RunTrajectory()
		{
			yield return StartCoroutine( RunTrajectoryToApogee() );
			yield return StartCoroutine( RunTrajectoryToDestination() );
			
			// Removal only runs if neither a hit nor a swipe happened during flight.
			if ( collided == false )
			{
				yield return StartCoroutine( RunRemoval() );
			}
		}

		//=================================================
		protected IEnumerator RunTrajectoryToApogee()
		{
			float timeRemaining = timeToApogee;
			while ( timeRemaining > 0 )
			{
				// Yields before moving, so the first step comes the frame after Throw.
				yield return null;
				timeRemaining -= Time.deltaTime;

				this.transform.localPosition += this.speedVector * this.speed * Time.deltaTime;
				this.mainModel.transform.Rotate( this.eulerSpeeds * 0.4f * Time.deltaTime );

				// Swipeable for the last 0.4 s of the climb, and it stays so through the descent.
				if ( timeRemaining < 0.4f )
				{
					this.swipeAble = true;
				}
			}
		}

		//=================================================
		protected IEnumerator RunTrajectoryToDestination()
		{
			// The descent runs 50% faster than the climb.
			this.speed = this.speed * 1.5f;

			// t ramps from 0 to 1 over 0.6 s, blending the heading from the climb direction to the
			// line at the destination; at 0.3 s it is half-way.
			float lerpSecs = 0.6f;
			float t = 0;
			yield return null;
			
			while ( this.destinationPos.z > this.transform.localPosition.z )
			{
				if ( this.collided == true )
				{
					yield break;
				}

				Musketeer musk = null;
				if ( target != null )
				{
					// While the musketeer dances the destination follows it, 200 above its
					// position; once it stops, the destination z moves out of the scene so the
					// projectile keeps going.
					collideAble = true;
					musk = target.GetComponent<Musketeer>();
					if ( musk.GetAnimState() == AnimState.DANCE )
					{
 						Vector3 pt = target.transform.localPosition;
						this.destinationPos = pt;
						this.destinationPos.y = this.destinationPos.y + GleeProjectile.yTargetOffset;
					}
					else
					{
						this.destinationPos.z = GleeProjectile.zOutOfScene;
					}
				}

				t += Time.deltaTime/lerpSecs;
				t = Mathf.Min(1f, t);

				Vector3 vectorToTarget = this.destinationPos - this.transform.localPosition;
				vectorToTarget.Normalize(); 

				// Lerping two unit vectors gives a vector no longer than 1, so steps are shorter
				// while the blend is in progress.
				vectorToTarget = Vector3.Lerp( this.speedVector, vectorToTarget, t );

				this.transform.localPosition += vectorToTarget * this.speed * Time.deltaTime;
				this.mainModel.transform.Rotate( this.eulerSpeeds * 0.4f * Time.deltaTime );

				if ( target != null )
				{
					// After passing a dancing target in depth it is sent out of the scene instead
					// of turning back.
					if ( transform.localPosition.z >= target.transform.localPosition.z && musk.GetAnimState() == AnimState.DANCE )
					{
						this.destinationPos.z = zOutOfScene;
					}
				}

				yield return null;
			}
		}

		//=================================================
		protected IEnumerator RunRemoval()
		{
			// Waits 1.5 s, shrinks to zero scale over 0.5 s, then reports the removal.
			yield return new WaitForSeconds( 1.5f );
			this.transform.scaleTo( 0.5f, new Vector3( 0, 0, 0 ) );
			yield return new WaitForSeconds( 0.5f );

			// Checked again because a swipe during the wait sets collided, and the swipe has
			// already been reported.
			if ( collided == false )
			{
				Trace.TraceInformation( "REMOVE uncollided projectile" );
				projController.ProjectileRemoved( this );
			}
		}

		//=================================================
		public bool IsSwipeable()
		{
			return swipeAble && collided == false;
		}
		//=================================================
		public bool IsCollideable()
		{
			return collideAble;
		}
		//=================================================
		public void SetSwiped()
		{
			this.collided = true;
			this.swipeAble = false;
			this.collideAble = false;
			projController.ProjectileSwiped( this );
		}
		//=================================================
		public IEnumerator RemoveCollidedWatermelon( int xDir )
		{
			yield return null;

			// Slides sideways at 1200 units per second in the sign of xDir until |x| reaches 2000;
			// from x 0 with xDir 1 that is about 1.7 s.
			this.speedVector.x = xDir * 1200.0f;
			speedVector.y = 0.0f;
			speedVector.z = 0.0f;

			while ( Mathf.Abs( this.transform.localPosition.x ) < 2000.0f )
			{
				transform.localPosition += speedVector * Time.deltaTime;
				subModel1.transform.Rotate( this.eulerSpeeds * Time.deltaTime );
				yield return null;
			}
			this.gameObject.SetActive( false );
		}
		//=================================================
		public IEnumerator RemoveCollidedTomato()
		{
			// Swaps the whole model for the two halves and hides a child named "trail" if there is
			// one.
			this.mainModel.SetActive( false );
			this.subModel1.SetActive( true );
			this.subModel2.SetActive( true );
			Transform t = this.gameObject.transform.Find( "trail" );
			if ( t != null )
			{
				t.gameObject.SetActive( false );
			}

			Vector3 pos = this.transform.localPosition;
			float startY = pos.y;
			Vector3 startPos = this.transform.localPosition;
			startPos.y = 0;
			// The root drops to the ground and the halves are raised by the old height, so they
			// start where the tomato was.
			this.transform.localPosition = startPos;

			startPos.x = startPos.z = 0;
			startPos.y = startY;
			subModel1.transform.localPosition = startPos;
			subModel2.transform.localPosition = startPos;

			Vector3 speedVector1 = this.speedVector;
			Vector3 speedVector2 = this.speedVector;

			// Each half gets a random direction in the x-y plane (x -1 to 1, y 0 to -6 before
			// normalising, so mostly down), then moves at the last flight speed for 2 s while
			// spinning opposite ways.
			speedVector1.x = 1.0f - UnityEngine.Random.value * 2.0f;
			speedVector1.y = 0.0f - UnityEngine.Random.value * 6.0f;
			speedVector2.x = 1.0f - UnityEngine.Random.value * 2.0f;
			speedVector2.y = 0.0f - UnityEngine.Random.value * 6.0f;
			speedVector1.z = 0.0f;
			speedVector2.z = 0.0f;
			speedVector1.Normalize();
			speedVector2.Normalize();
			float timeRemaining = 2.0f;
			while ( timeRemaining > 0.0f && gameObject != null )
			{
				yield return null;
				timeRemaining -= Time.deltaTime;

				subModel1.transform.localPosition += speedVector1 * this.speed * Time.deltaTime;
				subModel2.transform.localPosition += speedVector2 * this.speed * Time.deltaTime;
				subModel1.transform.Rotate( this.eulerSpeeds * Time.deltaTime );
				subModel2.transform.Rotate( -this.eulerSpeeds * Time.deltaTime );
			}
			this.gameObject.SetActive( false );
		}
	}
}
