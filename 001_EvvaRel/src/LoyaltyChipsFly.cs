using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Chips fly from the origin to the destination in the manner of a Bezier curve
/// </summary>
public class LoyaltyChipsFly : MonoBehaviour
{
	private bool hasStartedEmitting = false;
	private bool hasCreatedHitEffect = false;
	/// <summary>
	/// lifeTime is how long the whole object lives; flyTime is how long one particle takes from its
	/// birth to the meter.
	/// </summary>
	private float lifeTime = 4.5f;
	private float flyTime = 1.65f;

	private Vector3 Destination;
	public  float FinalZOffset = 50f;
	public  float EmitTime = 1.5f;

	private List<Vector3> cp;
	private Particle[] particles;
	private GameObject loyaltyDooberPrefab;
	private GameObject meterEffectPrefab;
	/// <summary>
	/// int.MinValue means no claim, and the plain display refresh is used instead of a claim.
	/// </summary>
	long claimId = int.MinValue;

	void Start ()
	{
		InitParams ();
	}

	public void setClaimId(long claimId){
		this.claimId = claimId;
	}

	/// <summary>
	/// Init Params for x-axis-based Bezier Curve
	/// </summary>
	private void InitParams()
	{
		// Target is the loyalty meter, pushed FinalZOffset along z. The curve's end point keeps
		// the start z; Destination's z only applies once particles snap to it.
		Destination = ScreenUtils.GetResoPos (ResourceFlyOffManager.ResourceFlyOffType.Loyalty) + Vector3.forward * FinalZOffset;

		//find the vector that will shortest path to the point that is on the same line as the pointLoc and also on a line perpendicular to the line with rotation and point
		Vector3 rotation = Vector3.right;
		Vector3 segmentHorizontalPath = rotation * (this.Destination - this.transform.position).x;
		Vector3 segmentVerticalPath = (Vector3.up) * (this.Destination - this.transform.position).y;

		// ctrlPoints are the control points to connect the curve of the particle move path
		cp = new List<Vector3>();

		for(int i = 0; i < 6; i++)
		{
			cp.Add(this.transform.position);
		}

		// Targets more than 200 units to the right get a single arc. Otherwise the path swings 900
		// right and then back left before the end. E.g. offset (400,300) puts cp[1] at start +
		// (87.5, 228.75).
		if (segmentHorizontalPath.x > 200f) 
		{
			cp[1] += segmentHorizontalPath*0.21875f + segmentVerticalPath *0.7625f;
			cp[2] += segmentHorizontalPath*0.5f + segmentVerticalPath *0.55f;
			cp[3] += segmentHorizontalPath*0.78125f + segmentVerticalPath *0.1625f;
			cp[4] += segmentHorizontalPath*1.4125f + segmentVerticalPath *0.3125f;
			cp[5] += segmentHorizontalPath + segmentVerticalPath;
		}
		else
		{
			cp[1] += Vector3.right*900 + segmentVerticalPath*0.1625f;
			cp[2] += Vector3.right*900 + segmentVerticalPath*0.3125f;
			cp[3] += Vector3.right*-1000 + segmentVerticalPath*0.55f;
			cp[4] += Vector3.right*-700 + segmentVerticalPath*0.7625f;
			cp[5] += segmentHorizontalPath + segmentVerticalPath;
		}

		StartCoroutine (CoUpdate());
	}

	/// <summary>
	/// Prefabs load in order; emission starts only once the burst prefab has arrived.
	/// </summary>
	private IEnumerator CoUpdate() 
	{
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/Loyalty_Doober_Starting_Burst", (go) => {
			GetComponent<ParticleEmitter>().emit = true;
			hasStartedEmitting = true;
			GameObject prefab = Instantiate(go);
			prefab.transform.position = this.transform.position;
			prefab.transform.parent = ScreenUtils.GetSubview();
			Destroy(prefab, 5);
		}, false, false, false, true);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/Loyalty_Doober_Hit", (go) => {
			loyaltyDooberPrefab = go;
		}, false, false, false, true);
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/widgets/LoyaltyMeterEffect", (go) => {
			meterEffectPrefab = go;
		}, false, false, false, true);
		float startTime = TimeManager.GetInstance ().RealTime;

		while (TimeManager.GetInstance().RealTime - startTime < lifeTime) {
			if (hasStartedEmitting) {
				if (GetComponent<ParticleEmitter>() != null) {
					particles = GetComponent<ParticleEmitter>().particles;
					for (int i = 0; i < particles.Length; ++i) {
						// Fraction of flyTime since the particle's birth, e.g. startEnergy 3,
						// energy 2.5, flyTime 1.65 gives 0.303, then 0.303^1.2 ≈ 0.24, easing the
						// start.
						float controlTime = (particles[i].startEnergy - particles[i].energy) / flyTime;
						float bezierTime = (float)(System.Math.Pow (controlTime, 1.2f));
						// During the first 10% the emitter's own motion applies; past 1 the
						// particle is held at Destination.
						if (controlTime > 0.1f) {
							if (controlTime <= 1 && cp.Count >= 6) {
								particles[i].position = BezierCurve.Bezier6(cp[0],
									cp[1],
									cp[2],
									cp[3],
									cp[4],
									cp[5],
									bezierTime);
							} else {
								particles[i].position = Destination;
							}
						}
					}
					// The edited particle array only takes effect once it is assigned back.
					GetComponent<ParticleEmitter>().particles = particles;

					// Update the balance label after one particle has been added
					if (TimeManager.GetInstance ().RealTime - startTime > flyTime + 0.2f && !hasCreatedHitEffect) {
						// update overall coins gotten with the loyalty celebration
						if(this.claimId == int.MinValue){
							// Runs once, 1.85s in (flyTime + 0.2): refreshes the display, or
							// claims when a claim id was set, then spawns the hit and meter
							// effects.
							EventManager.OnUpdateLoyaltyDisplay();
						}else{
							EventManager.OnClaimLoyalty(claimId);
						}

						// create a doober
						GameObject prefab = Instantiate(loyaltyDooberPrefab);
						prefab.transform.position = ScreenUtils.GetResoPos (ResourceFlyOffManager.ResourceFlyOffType.Loyalty);
						prefab.transform.parent = ScreenUtils.GetSubview();
						Destroy (prefab, 5);

						// create meter effect
						GameObject meterEffect = Instantiate(meterEffectPrefab);
						meterEffect.transform.position = ScreenUtils.GetResoPos (ResourceFlyOffManager.ResourceFlyOffType.Loyalty);
						meterEffect.transform.parent = ScreenUtils.GetSubview();
						Destroy (meterEffect, 5);

						hasCreatedHitEffect = true;
					}

					// When the game is paused by timeScale 0, the emitter is stepped manually with
					// TimeManager's delta, so the chips still move.
					if (Time.timeScale == 0) {
						GetComponent<ParticleEmitter>().Simulate(TimeManager.GetInstance ().DeltaTime);
					}
					// Emission stops at EmitTime (1.5s), leaving room for the last chips to arrive
					// before lifeTime (4.5s).
					if (TimeManager.GetInstance ().RealTime - startTime > EmitTime) {
						// Stop the particle emitter
						GetComponent<ParticleEmitter>().emit = false;
					}
				}
			}
			yield return null;
		}
		
		// Destroyed at lifeTime even if particles are still visible.
		Destroy(this.gameObject);
	}
}
