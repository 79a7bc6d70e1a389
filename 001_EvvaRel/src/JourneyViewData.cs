/*
 * Pairs a created card object with the journey config later used to initialise it.
 */
using DorveRo.LiteConfig;

public class JourneyViewData
{
    public JourneyViewData( UnityEngine.GameObject gameObj, JourneyCardConfig cnfig ) {
        go = gameObj;
        config = cnfig;
    }
    public UnityEngine.GameObject go { get; private set; }

    public JourneyCardConfig config { get; private set; }
}
