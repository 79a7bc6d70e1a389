/*
 * A ScriptableObject asset holding the layout values, sprites, caption text, burst effects and
 * sound clips a treasure hunt UI reads.
 */
using UnityEngine;

[System.Serializable]
public class TreasureHuntUIConfig : ScriptableObject
{
	public Vector3		TreasureInsertScale;
	public Vector3		TreasureInsertPosition;

	public int[]		Multipliers;

	public TreasureHuntSFXConfig	SFX;

	public ColorlessSprite[]		TreasureIcon;
	public ColorlessSprite			TreasureRoundel;
	public ColorlessSprite			TimerFrame;
	public ColorlessSprite			DialogCharacter;
	public ColorlessSprite			DialogFrame;	
	public ColorlessSprite			DialogLogo;
	public ColorlessSprite			FooterBackground;

	/// <summary>
	/// These initializers only supply defaults for a newly created asset. Values saved in the asset
	/// replace them when it loads.
	/// </summary>
	public string					QuestTitle 		= "TITLE MUST BE IN CAPS";
	public string					BodyTextLine1 	= "WIN UP TO";
	public string					BodyTextLine2 	= "10x YOUR BET";
	public string					BodyTextLine3 	= "WHEN YOU FIND A tbd LANDS ON A REEL!";
	public string					FooterText 		= "BET MORE\nWIN MORE!";

	public GameObject				BurstEffectNormal;
	public GameObject				BurstEffectBig;


}

/// <summary>
/// Marked Serializable so Unity stores it inline as the config's SFX field rather than as a
/// separate asset.
/// </summary>
[System.Serializable]
public class TreasureHuntSFXConfig
{
	public AudioClip[]	Treasure;
	public AudioClip[]	FullChoreography;
	public AudioClip	CountupFull;
	public AudioClip	CountupShort;

	public AudioClip	DialogOpen;
	public AudioClip	DialogClose;

}
