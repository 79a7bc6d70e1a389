using UnityEngine;

/// <summary>
/// Holds the labels and sprite for one jackpot row, filled by PaytableJackpotCard.
/// </summary>
public class PaytableJackpotEntry : MonoBehaviour 
{
	[System.Serializable]
	public class JackpotEntry
	{
		public tk2dTextMesh multiplier;
		public tk2dTextMesh val;
	}
	public JackpotEntry[] entries;
	public tk2dSprite sprite;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
