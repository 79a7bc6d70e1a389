/*
 * Declares an empty component type that adds no members of its own.
 */
using UnityEngine;

public class tk2dPerspectiveSortOrder : MonoBehaviour
{
}
