/*
 * Animates a chip burst by rewriting the positions of the particles from a legacy ParticleEmitter.
 * InitParams runs on the first LateUpdate and works out the path. After TimeWaitOnStart real
 * seconds, each particle rises along a sine swirl for TournadoTime, then accelerates straight to
 * Destination, then stays pinned there. Later the component spawns the hit and meter effects,
 * raises a chip update or claim event, stops emitting and destroys itself after LifeTime. The
 * dooberCompleteFired flag makes the completion event fire at most once, whether from LateUpdate
 * or OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DooberFlyAnimationScript : DooberFlyAnimationScriptBase {
	float TournadoTime = 1.1f;
	float TotalLifeTimeForSingleParticle = 1.39f;
	
	float flyToDestinationTime = 0.19f;
	
	float tournadoWidthInWorld = 0;
	float tournadoHeightInWorld = 0;
	
	Vector3 startPos = Vector3.zero;
	Vector3 tournadoEndPos = Vector3.zero;
	
	Vector3 secondPartFlyAcceleration = Vector3.zero;
	
	float angle;
	
	Particle[] particles;	
	bool hasInit = false;
	bool hasStartedEmitting = false;
	
	bool hasCreatedHitEffect = false;
	
	float startTime = 0.0f; //doober animation start time
	float sizeOrigin;
	
	GameObject dooberHit;
	GameObject meterEffect;
	GameObject dooberHitPrefab;
	GameObject meterEffectPrefab;

	float meterEffectCooldown = 5f;
	float xOffsetOnTournadoEnd = 0;
	
	bool dooberCompleteFired = false;
	/// <summary>
	/// long.MinValue means no claim id was set, so the hit step raises a chip display update
	/// instead of a claim.
	/// </summary>
	long claimId = long.MinValue;

	/// <summary>
	/// Static, so all instances share one meter-effect cooldown.
	/// </summary>
	static float lastMeterEffectTime = 0;

	// Use this for initialization
	void Start () {
		startTime = TimeManager.GetInstance().RealTime;
		StartCoroutine(CoLoadPrefabs());
	}

	/// <summary>
	/// The prefabs load asynchronously. Until a callback runs, its field stays null and that effect
	/// is skipped.
	/// </summary>
	IEnumerator CoLoadPrefabs()
	{
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main", "prefabs/widgets/Doober_Hit", 
				delegate(GameObject go)
				{
					dooberHitPrefab = go;
				}, false, false, false, true);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(
			"main", "prefabs/widgets/ChipsMeterEffect", 
				delegate(GameObject go)
				{
					meterEffectPrefab = go;
				}, false, false, false, true);
	}

	public override void setClaimId(long id) {
		claimId = id;
	}
	
	void InitParams()
	{
		Destination = ScreenUtils.GetResoPos(ResourceFlyOffManager.ResourceFlyOffType.Chip) + Vector3.back*50;
		
		tournadoWidthInWorld = ScreenUtils.WorldWidth * TournadoWidth;
		tournadoHeightInWorld = ScreenUtils.WorldHeight * TournadoHeight;
		startPos = transform.position;

		// A start point above y 300 gets only 35% of the swirl height.
		if ( startPos.y > 300 )
		{
			tournadoHeightInWorld *= 0.35f;
		}

		// Moves the end point to the other side of center, at 2.2 times the start's horizontal
		// distance from it. For example, a start 100 right of center with width 200 gives -220 -
		// 20 = -240.
		xOffsetOnTournadoEnd = -2.2f * (startPos.x - ScreenUtils.ScreenCenterPosition.x) - tournadoWidthInWorld * 0.1f;

		if ( xOffsetOnTournadoEnd > 0 )
			tournadoWidthInWorld *= 2.5f;

		// Only a start far right of center reaches this. The offset is halved and the particle
		// size is fixed at 100. A ShrinkFactor of 1.2 makes the particles grow instead of shrink.
		if ( xOffsetOnTournadoEnd < -1500 )
		{
			xOffsetOnTournadoEnd *= 0.5f;
			ShrinkFactor = 1.2f;
			GetComponent<ParticleEmitter>().maxSize = 100;
			GetComponent<ParticleEmitter>().minSize = 100;
		}

		// The swirl covers this fraction of a full sine cycle: 0.9 at screen center, moved by 0.35
		// per world width of horizontal offset.
		angle = 0.9f + (startPos.x - ScreenUtils.ScreenCenterPosition.x)/ScreenUtils.WorldWidth*0.35f;

		tournadoEndPos = startPos + Vector3.right*tournadoWidthInWorld*0.5f*(float)Math.Sin(angle*Math.PI*2) + Vector3.up*tournadoHeightInWorld + Vector3.right*xOffsetOnTournadoEnd;
		
		flyToDestinationTime = TotalLifeTimeForSingleParticle - TournadoTime;
		
		if ( flyToDestinationTime < 0 )
			flyToDestinationTime = 0.01f;

		// Starting from rest at tournadoEndPos, d = a·t²/2 reaches Destination exactly at
		// flyToDestinationTime, which is 0.29 s by default.
		secondPartFlyAcceleration = (Destination - tournadoEndPos)*2/(flyToDestinationTime*flyToDestinationTime);
		hasInit = true;
	}

	public override void SetNumberOfParticles(float number)
	{
		// Seconds of emission needed for the requested count at maxEmission per second. For
		// example, 50 particles at 100 per second gives 0.5.
		EmitTime = number/GetComponent<ParticleEmitter>().maxEmission;
	}

	void OnDestroy(){
		if(!dooberCompleteFired){
			dooberCompleteFired = true;	
			EventManager.OnDooberFlyComplete();
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if ( !hasInit )
		{
			InitParams();
		}

		// While game time is frozen, the emitter is stepped by hand with TimeManager's delta.
		if ( Time.timeScale == 0 )
		{
			GetComponent<ParticleEmitter>().Simulate(TimeManager.GetInstance().DeltaTime);
		}
		
		if ( TimeManager.GetInstance().RealTime - startTime > TimeWaitOnStart && !hasStartedEmitting )
		{
			GetComponent<ParticleEmitter>().emit = true;
			
			hasStartedEmitting = true;
		}
		
		if ( !hasStartedEmitting || GetComponent<ParticleEmitter>() == null )
			return;
		
		int particleNum = 0;
		particles = GetComponent<ParticleEmitter>().particles;
		
		
		for ( int i = 0; i < particles.Length; ++i )
		{
			// The particle's age in seconds, taken from the energy it has used up.
			float myTimeElapsed = particles[i].startEnergy - particles[i].energy;
			if ( myTimeElapsed < TournadoTime )
			{
				// At age TournadoTime this sine term and the eased offset equal the ones in
				// tournadoEndPos, so the two phases meet without a jump.
				float xOffset = (float)Math.Sin(myTimeElapsed/TournadoTime*angle*Math.PI*2)*tournadoWidthInWorld*0.5f;
				float t = myTimeElapsed/TournadoTime;
				// -t²+2t eases from 0 to 1 and reaches 1 with zero slope.
				xOffset += (-t*t+t*2)*xOffsetOnTournadoEnd;
				
				float yHeight = myTimeElapsed/TournadoTime*tournadoHeightInWorld;
				
				particles[i].position = startPos + Vector3.right*xOffset + Vector3.up*yHeight;
			}
			else if ( myTimeElapsed < TotalLifeTimeForSingleParticle )
			{
				float myTimeElapsedLeft = myTimeElapsed - TournadoTime;
				particles[i].position = tournadoEndPos + 0.5f*secondPartFlyAcceleration*myTimeElapsedLeft*myTimeElapsedLeft;
			}
			else
			{
				particleNum++;
				particles[i].position = Destination;
			}
			
			if ( sizeOrigin == 0 )
				sizeOrigin = particles[i].size;
			
			// Size scales linearly down to ShrinkFactor of the base size at the end of life; 0.7
			// gives 70%.
			particles[i].size = sizeOrigin*(1-(1-ShrinkFactor)*myTimeElapsed/TotalLifeTimeForSingleParticle);
		}
		
		GetComponent<ParticleEmitter>().particles = particles;
		
		// Needs at least one particle, so an empty emitter never counts as arrived.
		if ( particleNum == particles.Length && particleNum > 0 && !dooberCompleteFired )
		{
			EventManager.OnDooberFlyComplete();
			dooberCompleteFired = true;
		}
		
		
		// Runs once, when one particle lifetime has passed since emission began.
		if ( TimeManager.GetInstance().RealTime - startTime > TimeWaitOnStart + TotalLifeTimeForSingleParticle && !hasCreatedHitEffect )
		{
			hasCreatedHitEffect = true;
			
			if (dooberHitPrefab != null)
			{
				dooberHit = Instantiate(dooberHitPrefab);
				dooberHit.transform.position = ScreenUtils.GetResoPos(ResourceFlyOffManager.ResourceFlyOffType.Chip);
				EffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(dooberHit);
			}
			
			if(claimId == long.MinValue){
				EventManager.OnUpdateChipDisplay(true, true);
			}else{
				EventManager.OnClaimChips(claimId, false);
			}
			
			if (TimeManager.GetInstance().RealTime - lastMeterEffectTime > meterEffectCooldown && meterEffectPrefab != null)
			{
				meterEffect = Instantiate(meterEffectPrefab);
				meterEffect.transform.position = ScreenUtils.GetResoPos(ResourceFlyOffManager.ResourceFlyOffType.Chip) + Vector3.back * 30;
				EffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(meterEffect);

				lastMeterEffectTime = TimeManager.GetInstance().RealTime;
			}
		}
		
		if ( TimeManager.GetInstance().RealTime - startTime > TimeWaitOnStart + EmitTime ) //should be enough time for last particle to arrive
		{
			GetComponent<ParticleEmitter>().emit = false;
		}

		if ( TimeManager.GetInstance().RealTime - startTime > LifeTime )
		{
			if(!dooberCompleteFired){
				dooberCompleteFired = true;
				EventManager.OnDooberFlyComplete();
			}
			Destroy(dooberHit);
			Destroy(meterEffect);
			Destroy(gameObject);
		}
	}
	
}
