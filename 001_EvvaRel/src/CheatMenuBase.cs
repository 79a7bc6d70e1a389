/*
 * An empty abstract MonoBehaviour from which cheat menu components derive.
 */
using UnityEngine;

public abstract class CheatMenuBase : MonoBehaviour{}
