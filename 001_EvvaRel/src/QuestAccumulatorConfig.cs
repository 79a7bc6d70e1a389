/*
 * Holds the colours and timer settings for a quest accumulator display. It is marked Serializable
 * so Unity can store it. The default constructor sets opaque white colours and the same timer
 * numbers as the field initializers. The copy constructor duplicates another instance.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestAccumulatorConfig
{
    public CustomUIColor AccumulatorCircleBGColor;
    public CustomUIColor AccumulatorFrameColor;
    public CustomUIColor AccumulatorArmFillColor;
    public int AccumulatorQuestTimerFlashFrequency = 3600;
    public int AccumulatorQuestTimerFlashLength = 5;
    public int AccumulatorQuestTimerShowThreshold = 900;
    public int AccumulatorQuestTimerShowAfterOver = 180;
    public int AccumulatorQuestTimerRemove = 600;

    public QuestAccumulatorConfig()
    {
        AccumulatorQuestTimerFlashFrequency = 3600;
        AccumulatorQuestTimerFlashLength = 5;
        AccumulatorQuestTimerShowThreshold = 900;
        AccumulatorQuestTimerShowAfterOver = 180;
        AccumulatorQuestTimerRemove = 600;
        // Color(1, 1, 1, 1) is opaque white in RGBA.
        AccumulatorCircleBGColor = new CustomUIColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
        AccumulatorFrameColor = new CustomUIColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
        AccumulatorArmFillColor = new CustomUIColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
    }

    /// <summary>
    /// Copy constructor: colours and timer values are copied from the source.
    /// </summary>
    public QuestAccumulatorConfig(QuestAccumulatorConfig config)
    {
        AccumulatorQuestTimerFlashFrequency = config.AccumulatorQuestTimerFlashFrequency;
        AccumulatorQuestTimerFlashLength = config.AccumulatorQuestTimerFlashLength;
        AccumulatorQuestTimerShowThreshold = config.AccumulatorQuestTimerShowThreshold;
        AccumulatorQuestTimerShowAfterOver = config.AccumulatorQuestTimerShowAfterOver;
        AccumulatorQuestTimerRemove = config.AccumulatorQuestTimerRemove;

        // Each colour is wrapped in a new CustomUIColor built from the source, so the copy holds
        // its own colour objects rather than the source's references. A null source throws at the
        // first assignment.
        AccumulatorCircleBGColor = new CustomUIColor(config.AccumulatorCircleBGColor);
        AccumulatorFrameColor = new CustomUIColor(config.AccumulatorFrameColor);
        AccumulatorArmFillColor = new CustomUIColor(config.AccumulatorArmFillColor);
    }
}
