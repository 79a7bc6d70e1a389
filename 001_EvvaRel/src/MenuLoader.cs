/*
 * Declares a loader type that adds no members to ViewLoader.
 */
using UnityEngine;

public class MenuLoader : ViewLoader
{}
