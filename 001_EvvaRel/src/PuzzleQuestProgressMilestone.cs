/*
 * Groups a milestone's UI controller, game object and chip stack count.
 */
using UnityEngine;

class PuzzleQuestProgressMilestone
{
	public CustomUIObjectController controller;
	public GameObject obj;
	public int chipStacks;
}
