/*
 * A ScriptableObject asset that holds only a string array of decorations.
 */
using UnityEngine;

[System.Serializable]
public class GlobalScreenConfig : ScriptableObject
{
    public string[] decorations;
}
