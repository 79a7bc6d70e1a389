using UnityEngine;

/// <summary>
/// Pulses a tk2d sprite's alpha; the index field is never read here.
/// </summary>
public class SpriteGlow : MonoBehaviour
{
	public int index;
	tk2dSprite sprite;

	// Use this for initialization
	void Start()
	{
		sprite = GetComponent<tk2dSprite>();
	}

	// Update is called once per frame
	void Update()
	{
		if (sprite != null)
		{
			// Alpha runs from -0.15 to 1.15, so it clips at both ends for part of each cycle of
			// about 2.1 s.
			sprite.color = new Color(1.0f, 1.0f, 1.0f, (float)(Mathf.Sin(Time.time * 3.0f) * 0.65f + 0.5f));
		}
	}
}
