using UnityEngine;

/// <summary>
/// Drives the emission of the particle systems on and under its object (the chip and coin
/// showers of win celebrations) and counts what they emit while it runs.
/// </summary>
public class ParticleEmitControllerScript : MonoBehaviour
{
	private float emissionRate;
	private float emittedCoins;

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
		emittedCoins += emissionRate * Time.deltaTime;
	}
}
