using UnityEngine;

/// <summary>
/// Drives the emission of the particle systems on and under its object (the chip and coin
/// showers of win celebrations) and counts what they emit while it runs. Emission starts
/// TimeDelay seconds after the script is added and lasts EmitTime seconds (0: until stopped);
/// with a LifeTime above 0 the object is destroyed that many seconds after the script is added.
/// </summary>
public class ParticleEmitControllerScript : MonoBehaviour
{
	private float emissionRate;
	private float emittedCoins;
	private float elapsed;

	public float TimeDelay;
	public float EmitTime;
	public float LifeTime;

	/// <summary>Sets how long each particle lives, in seconds.</summary>
	public void SetEnergy(float energy)
	{
		foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
		{
			system.startLifetime = energy;
		}
	}

	public void SetEmissionRate(float rate)
	{
		emissionRate = rate;
		foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
		{
			ParticleSystem.EmissionModule emission = system.emission;
			emission.rateOverTime = rate;
		}
	}

	public void SetSize(float size)
	{
		foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
		{
			system.startSize = size;
		}
	}

	/// <summary>
	/// How many coins the shower has emitted so far: its rate times the time it has run.
	/// </summary>
	public float GetTotalNumberOfCoins()
	{
		return emittedCoins;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		bool emitting = elapsed >= TimeDelay && (EmitTime <= 0f || elapsed < TimeDelay + EmitTime);
		// Without a delay or an emit time the systems are left as they are.
		if (TimeDelay > 0f || EmitTime > 0f)
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
			{
				ParticleSystem.EmissionModule emission = system.emission;
				emission.enabled = emitting;
			}
		}
		if (emitting)
		{
			emittedCoins += emissionRate * Time.deltaTime;
		}
		if (LifeTime > 0f && elapsed >= LifeTime)
		{
			Destroy(gameObject);
		}
	}
}
