/*
 * Pairs a GameObject with a RewardPropertyData; both are set only by the constructor.
 */
using UnityEngine;
using DorveRo.Rewards;

public class RewardsViewData
{
    public RewardsViewData(GameObject gameObj, RewardPropertyData partner)
    {
        go = gameObj;
        config = partner;
    }
    
    public GameObject go{private set; get;}
    public RewardPropertyData config{private set; get;}
}
