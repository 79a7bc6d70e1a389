/*
 * Places and animates a dancing target. SetXLane puts it in a lane at middle depth. BackAndForth
 * starts a dance animation, then each frame sets the position to the lane center plus an
 * angle-based offset and blinks at random intervals; updateXLane slides that center to a new lane
 * meanwhile. Projectiles read the animation state: DANCE makes it a homing and hit target, while
 * KnockBack and the exit coroutines switch to FALL, which also ends the BackAndForth loop.
 * KnockBack needs the subview from SetBonusSubview to place its dust effect.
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
	public class Musketeer : MonoBehaviour
	{
		private const float xOffset = 750.0f;
		private const float zBackStage = 3000.0f;
		private const float yOutOfScene = 2000.0f;
		private const float baseVelocity = 200.0f;
		private const float zFront = 900.0f;
		private const float zBack = 2050.0f;
		private const float zMid = 1475.0f;

		/// <summary>
		/// With both scales at 0, GetOffsetForAngle returns zero and the dance keeps the position
		/// on center.
		/// </summary>
		private const float backAndForthXScale = 0.0f;
		private const float backAndForthZScale = 0.0f;
		private const float backAndForthRadius = 100.0f;
		public GameObject eyes;
		public GameObject mouth;

		protected float backAndForthAngle;
		protected AnimState currAnimState;
		protected Vector3 center;
		protected GleeSwipeBonusSubView bonusSubview;
		/// <summary>
		/// Degrees per second the dance angle advances.
		/// </summary>
		protected float backAndForthAngularVel = 60f;

		//===============================================
		public Musketeer()
		{
			;
		}

		//===============================================
		private void Start()
		{
			// Eyes and mouth start hidden; Blink and the falls show them.
			eyes.SetActive( false );
			mouth.SetActive( false );
		}

		//===============================================
		public void SetXLane( float x )
		{
			// A random start angle gives each musketeer its own phase.
			this.backAndForthAngle = UnityEngine.Random.value * 360.0f;

			this.center = this.transform.localPosition;
			this.center.x = x;
			this.center.z = zMid;
			this.transform.localPosition = this.center + GetOffsetForAngle( this.backAndForthAngle );
		}
		//=================================================
		public void updateXLane( float x )
		{
			// Moves only the center; BackAndForth reads the new center each frame.
			this.StartCoroutine( DoLaneUpdate( x ) );
		}
		//=================================================
		protected Vector3 GetOffsetForAngle( float degs )
		{
			Vector3 ret = new Vector3( 0.0f, 0.0f, 0.0f );

			float cosT = Mathf.Cos( degs * (Mathf.PI / 180.0f) );
			float sinT = Mathf.Sin( degs * (Mathf.PI / 180.0f) );
			ret.x = backAndForthXScale * cosT;
			ret.z = backAndForthZScale * sinT;

			return ret;
		}
		//=================================================
		protected IEnumerator DoLaneUpdate( float x )
		{
			Vector3 pos = center;
			// Moves the center along x toward the new lane at 200 units per second; a 300-unit
			// shift takes about 1.5 s.
			Vector3 speed = new Vector3( x - pos.x, 0.0f, 0.0f );
			float dist = speed.magnitude;

			speed.Normalize();
			float distTraveled = 0.0f;
			yield return null;
			while ( distTraveled < dist )
			{
				pos = center;
				pos += Musketeer.baseVelocity * speed * Time.deltaTime;
				distTraveled += Musketeer.baseVelocity * Time.deltaTime;
				this.center = pos;
				yield return null;
			}
		}

		//=================================================
		/// <summary>
		/// Starts and extablishes a "loop" for the given animation.
		/// </summary>
		public float Animate( string aniName )
		{
			Trace.TraceInformation( "Musketeer Animate " + aniName );
			Animator animator = this.transform.GetComponent<Animator>();

			// A fall crossfades over 0.1 s. Any other name is a dance: the first one (state still
			// NONE) plays at once and later ones crossfade over 0.01 s. The return value is always
			// 0.
			if ( aniName == "fall" )
			{
				currAnimState = AnimState.FALL;
				animator.CrossFade( aniName, 0.1f );
			}
			else
			{
				if ( currAnimState != AnimState.NONE )
				{
					currAnimState = AnimState.DANCE;
					animator.CrossFade( aniName, 0.01f );
				}
				else
				{
					currAnimState = AnimState.DANCE;
					animator.Play( aniName );
				}
			}

			return 0.0f;
		}

		//===========================================
		public void SetBonusSubview( GleeSwipeBonusSubView v )
		{
			bonusSubview = v;
		}
		//=================================================
		public IEnumerator KnockBack()
		{
			// FALL is set at once, so projectiles stop homing and BackAndForth ends, before the
			// fall animation starts 0.2 s later; dust appears where it lies 1.1 s after that.
			currAnimState = AnimState.FALL;
			yield return new WaitForSeconds( 0.2f );
			mouth.SetActive( true );
			Vector3 pos = transform.localPosition;
			this.Animate( "fall" );
			yield return new WaitForSeconds( 1.1f ); // while the musketeer falls
			pos = this.transform.localPosition;
			this.bonusSubview.AddEffectToPosition( bonusSubview.dustEffect, pos );
			yield return null;

		}
		//=================================================
		public IEnumerator ExitStageRight()
		{
			mouth.SetActive( true );
			Vector3 pos = transform.localPosition;
			this.Animate( "fall" );
			// Turns to -90 degrees about y over 0.5 s, then tweens x to 2250 over 1 s; the
			// coroutine ends right after starting that tween.
			GoTween tweenRot= this.transform.localEularAnglesTo( 0.5f, new Vector3( 0.0f, -90.0f, 0.0f ) );
			tweenRot.easeType = GoEaseType.CubicIn; 

			yield return new WaitForSeconds( 0.5f );
			pos = this.transform.localPosition;
			pos.x = 2250;
			GoTween tweenXlate = this.transform.localPositionTo( 1.0f, pos );
			tweenXlate.easeType = GoEaseType.CubicIn; 
			yield return null;

		}
		//=================================================
		public IEnumerator ExitStageLeft()
		{
			mouth.SetActive( true );
			Vector3 pos = transform.localPosition;
			this.Animate( "fall" );


			// Mirror of ExitStageRight: turns to 90 degrees and tweens x to -2250.
			GoTween tweenRot = this.transform.localEularAnglesTo( 0.5f, new Vector3( 0.0f, 90.0f, 0.0f ) );
			tweenRot.easeType = GoEaseType.CubicIn;

			yield return new WaitForSeconds( 0.5f );
			pos = this.transform.localPosition;
			pos.x = -2250;
			GoTween tweenXlate = this.transform.localPositionTo( 1.0f, pos );
			tweenXlate.easeType = GoEaseType.CubicIn;
			yield return null;

		}
		//=================================================
		public IEnumerator BackAndForth( string animName )
		{
			Vector3 pos = this.transform.localPosition;
			Animate( animName );
			yield return null;

			// Blinks every 2 to 4 s; the active check matters because a coroutine cannot start on
			// an inactive object.
			float blinkTimer = 2.0f + UnityEngine.Random.value * 2.0f;
			float danceTimer = 2.0f + UnityEngine.Random.value * 2.0f;
			while ( true )
			{
				yield return null;
				// Stops as soon as anything changes the state away from DANCE.
				if ( currAnimState != AnimState.DANCE )
				{
					yield break;
				}

				blinkTimer -= Time.deltaTime;
				if ( blinkTimer < 0.0f )
				{
					if ( this.gameObject.activeSelf == true )
					{
						StartCoroutine( this.Blink() );
					}
					blinkTimer = 2.0f + UnityEngine.Random.value * 2.0f;
				}
				danceTimer -= Time.deltaTime;
				if ( danceTimer < 0.0f )
				{
				}
				this.backAndForthAngle = this.backAndForthAngle + backAndForthAngularVel * Time.deltaTime;
				pos = this.center + GetOffsetForAngle( this.backAndForthAngle );
				this.transform.localPosition = pos;
			}
		}
		//=================================================
		protected IEnumerator Blink()
		{
			eyes.SetActive( true );
			yield return new WaitForSeconds( 0.1f + 0.2f * UnityEngine.Random.value );
			eyes.SetActive( false );
		}
		//=================================================
		public AnimState GetAnimState()
		{
			return currAnimState;
		}
	}
}
