/*
 * Exposes a shared manager whose quest, journey, progressive and treasure-hunt controller
 * properties can be assigned only from this class or a subclass.
 */
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta.Progressive;
using DorveRo.Network;

public class MetaControllers : Manager
{
    protected static MetaControllers instance;
    
    public QuestController QuestController { get; protected set; }
    public JourneyController JourneyController { get; protected set; }
	public ProgressiveController ProgressiveController { get; protected set;}
	public TreasureHuntController TreasureHuntController { get; protected set; }
    
    public static MetaControllers GetInstance()
    {
        // Passes the static field by reference so the generic Manager lookup can read and fill it.
        return Manager.GetInstance<MetaControllers>(ref instance);
    }
}
