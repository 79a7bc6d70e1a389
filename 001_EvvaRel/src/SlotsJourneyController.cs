using UnityEngine;

/// <summary>
/// The journey controller of the slots game, kept on a "SlotsJourneyController" child of the
/// journey manager's object.
/// </summary>
public class SlotsJourneyController : JourneyController
{
    /// <summary>
    /// Reuses the controller on the parent's "SlotsJourneyController" child, or makes one set up
    /// with man.
    /// </summary>
    public static SlotsJourneyController CreateSlotsJourneyController(GameObject parent, JourneyManager man)
    {
        GameObject gob = GameObjectUtils.GetChildGameObjectByName(parent, "SlotsJourneyController");
        SlotsJourneyController c = gob != null ? gob.GetComponent<SlotsJourneyController>() : null;
        if (c == null)
        {
            c = GameObjectUtils.CreateChildObjectWithComponent<SlotsJourneyController>(parent, "SlotsJourneyController");
            c.SetupJourneyController(man);
        }
        return c;
    }
}
