// Stands in for the Creature animation runtime's renderers (CreatureRenderer, CreaturePackRenderer)
// as EffectsCreaturePlayOnEnable uses them: Reset rewinds the animation, InitData loads the
// character data again. The character data and its art are not in the repo, so each keeps only
// its play time and how often its data was loaded, and draws nothing.
using UnityEngine;

public class CreatureRenderer : MonoBehaviour
{
	/// <summary>Seconds into the animation.</summary>
	public float localTime;

	/// <summary>How many times the character data was loaded.</summary>
	public int dataLoads;

	public void Reset()
	{
		localTime = 0f;
	}

	public void InitData()
	{
		dataLoads++;
	}

	private void Update()
	{
		localTime += Time.deltaTime;
	}
}

public class CreaturePackRenderer : MonoBehaviour
{
	/// <summary>Seconds into the animation.</summary>
	public float localTime;

	/// <summary>How many times the character data was loaded.</summary>
	public int dataLoads;

	public void Reset()
	{
		localTime = 0f;
	}

	public void InitData()
	{
		dataLoads++;
	}

	private void Update()
	{
		localTime += Time.deltaTime;
	}
}
