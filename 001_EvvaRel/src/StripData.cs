/*
 * Asset describing one strip: its server id, tile map file, sprite collection, dot and tile
 * prefabs, host sprite, roundel objects and welcome dialog title.
 */
using UnityEngine;
using System;


public class StripData : ScriptableObject
{

    public string ServerId = String.Empty;
    public TextAsset tmxFile;
    public tk2dSpriteCollectionData stripSpriteCollection;
    public GameObject dotPrefab;
    public GameObject tilePrefab;
    public CompUIImageData hostSprite;
    public GameObject leftRoundel;
	public GameObject leftRoundelDialog;
	public string WelcomeDialogTitle = string.Empty;
}
