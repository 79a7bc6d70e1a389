/*
 * A Serializable set of visual and audio assets for one milestone.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestMilestoneConfig
{
    public RequiredGO InsertObject;
    public ColorlessSprite MPFSymbol;
    public ColorlessSprite AccumulatorSymbol;
    public GameObject BurstEffect;
    public GameObject SymbolFlyEffect;
    public AudioClip SymbolCollectedSound;
    public AudioClip MilestoneCompleteSound;
    public bool ShowMilestoneTransition;

    public QuestMilestoneConfig()
    {
        // Both sprites are created here so they start non-null, unlike the other references.
        MPFSymbol = new ColorlessSprite();
        AccumulatorSymbol = new ColorlessSprite();
    }

    public QuestMilestoneConfig(QuestMilestoneConfig milestone)
    {
        // Only the two sprites are copied; the new config's other fields stay null or false.
        MPFSymbol = new ColorlessSprite(milestone.MPFSymbol);
        AccumulatorSymbol = new ColorlessSprite(milestone.AccumulatorSymbol);
    }
}
