/*
 * Flies a chip toward the chip display position while shrinking it. On arrival it credits its
 * Amount, or only refreshes the display when Amount is zero. It then spawns hit and meter effects
 * and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class ChipStackFly : MonoBehaviour {
	public const float FLY_TIME = 0.3f;
	public const float SHRINK_FACTOR = 2.5f;

	public float delay;
	public long Amount { get; set; }
	
	private Vector3 destination;
	private float startTime;
	private Vector3 speed;
	private GameObject dooberHitPrefab;
	private GameObject meterEffectPrefab;
	private float meterEffectCooldown=5;
	static float lastMeterEffectTime = 0;
	// Use this for initialization
	void Start () 
	{
	
		destination = ScreenUtils.GetResoPos(ResourceFlyOffManager.ResourceFlyOffType.Chip) +  Vector3.back * 50;
		// Velocity is the full displacement divided by FLY_TIME, so the chip covers the distance
		// in 0.3 seconds of movement.
		speed = (destination - transform.position) / FLY_TIME;
		startTime = Time.time;	
		StartCoroutine(CoLoadPrefabs());
	}

	IEnumerator CoLoadPrefabs()
	{
		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(	"main",
			"prefabs/widgets/Doober_Hit",
			(go) =>
		{
			dooberHitPrefab = go;
		});

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>(	"main",
			"prefabs/widgets/ChipsMeterEffect",
			(go) =>
		{
			meterEffectPrefab = go;
		});
	}
	
	// Update is called once per frame
	void Update () 
	{
		float elapsed = Time.time - startTime - delay;
		if (elapsed > 0)
		{
			// Scale shrinks linearly: 0.5 at 0.2 seconds and 0.25 at FLY_TIME.
			transform.localScale = Vector3.one * (1f - SHRINK_FACTOR * elapsed);
			transform.Translate(speed * Time.deltaTime);
		}
		
		// Completion also waits until both prefabs have loaded, so a slow load delays the claim.
		if(meterEffectPrefab!=null && dooberHitPrefab!=null && elapsed > FLY_TIME)
		{
			if(Amount==0)
			{
				EventManager.OnUpdateChipDisplay(true, true);
			}
			else
			{
				EventManager.OnClaimChips(ViewManager.GetInstance().GetMainView().AddChipClaim(Amount), true);
			}
				
			Destroy(gameObject);
			
			//Doober
			GameObject dooberHit = Instantiate(dooberHitPrefab);
			dooberHit.transform.position = ScreenUtils.GetResoPos(ResourceFlyOffManager.ResourceFlyOffType.Chip);
			
			ParticleEmitControllerScript pe = dooberHit.GetComponent<ParticleEmitControllerScript>();
			if (pe != null)
			{
				pe.EmitTime = 0.2f;
				pe.LifeTime = 2;
			}
			
			EffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(dooberHit);
			
		// lastMeterEffectTime is static, so all chips share one 5-second cooldown. Because it
		// starts at 0, no meter effect plays until Time.time passes 5 seconds.
		if(Time.time-lastMeterEffectTime>meterEffectCooldown)  //Limit Chip Meter effects
		{
			//Chip Meter Effect 
			GameObject meterEffect = Instantiate(meterEffectPrefab);
			meterEffect.transform.position = ScreenUtils.GetResoPos(ResourceFlyOffManager.ResourceFlyOffType.Chip);
			EffectsManager.GetInstance().WinCelebrationEffectsCtrller.AddObjToClearList(meterEffect);
			lastMeterEffectTime = Time.time;			
		}
		}
		
	}
}
