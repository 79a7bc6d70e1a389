/*
 * Finds or creates the SlotsTreasureHuntController child under the treasure hunt manager's object.
 * A child that already carries the component is returned as it is; otherwise a new child is
 * created and set up with the manager. CleanUpAssets destroys the symbol controller and clears the
 * reference to it.
 */
using UnityEngine;

public class SlotsTreasureHuntController : TreasureHuntController
{
    public static SlotsTreasureHuntController CreateSlotsTreasureHuntController(TreasureHuntManager man)
    {
        GameObject gob = GameObjectUtils.GetChildGameObjectByName(man.gameObject, "SlotsTreasureHuntController");
        SlotsTreasureHuntController ctrl = null;
        if (gob != null)
        {
            ctrl = gob.GetComponent<SlotsTreasureHuntController>();
            if (ctrl == null)
            {
                ctrl = GameObjectUtils.CreateChildObjectWithComponent<SlotsTreasureHuntController>(man.gameObject, "SlotsTreasureHuntController");
                ctrl.SetupTreasureHuntController(man);
            }
        }
        else
        {
            ctrl = GameObjectUtils.CreateChildObjectWithComponent<SlotsTreasureHuntController>(man.gameObject, "SlotsTreasureHuntController");
            ctrl.SetupTreasureHuntController(man);
        }
        return ctrl;
    }

    public override void CleanUpAssets()
    {
        Destroy(SymbolController);
        SymbolController = null;
    }
}
