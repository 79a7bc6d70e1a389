/*
 * A concrete cheat menu that adds no members to its base.
 */
using UnityEngine;

public class CheatMenu : CheatMenuBase{}
