using UnityEngine;

/// <summary>
/// See QuestAccumulatorConfig.cs for a protocol that is beginning to be standardized so that Quest and Adventure UI can share common settings.
/// </summary>
[System.Serializable]
public class AdventureAccumulatorConfig
{
    // Timer stuff
    public int AccumulatorQuestTimerFlashFrequency = 3600; // 60 minutes before end
    public int AccumulatorQuestTimerFlashLength = 5;
    public int AccumulatorQuestTimerShowThreshold = 900; // 15 minutes before end
    public int AccumulatorQuestTimerShowAfterOver = 180; // 3 minutes after end
    public int AccumulatorQuestTimerRemove = 600; // 10 minutes after end

    public AdventureAccumulatorConfig()
    {
        AccumulatorQuestTimerFlashFrequency = 3600;
        AccumulatorQuestTimerFlashLength = 5;
        AccumulatorQuestTimerShowThreshold = 900;
        AccumulatorQuestTimerShowAfterOver = 180;
        AccumulatorQuestTimerRemove = 600;

        AccumulatorCircleBGColor = new CustomUIColor( new Color( 1, 1, 1, 1 ) );
        AccumulatorFrameColor = new CustomUIColor( new Color( 1, 1, 1, 1 ) );
        AccumulatorArmFillColor = new CustomUIColor( new Color( 1, 1, 1, 1 ) );
    }
    /// <summary>
    /// The copy constructors take only the colours; the timer fields keep their field-initializer
    /// values.
    /// </summary>
    public AdventureAccumulatorConfig( AdventureAccumulatorConfig config )
    {
        AccumulatorCircleBGColor = new CustomUIColor( config.AccumulatorCircleBGColor );
        AccumulatorFrameColor = new CustomUIColor( config.AccumulatorFrameColor );
        AccumulatorArmFillColor = new CustomUIColor( config.AccumulatorArmFillColor );
    }

    public AdventureAccumulatorConfig( QuestAccumulatorConfig config )
    {
        AccumulatorCircleBGColor = new CustomUIColor( config.AccumulatorCircleBGColor );
        AccumulatorFrameColor = new CustomUIColor( config.AccumulatorFrameColor );
        AccumulatorArmFillColor = new CustomUIColor( config.AccumulatorArmFillColor );
    }

    public CustomUIColor AccumulatorCircleBGColor;
    public CustomUIColor AccumulatorFrameColor;
    public CustomUIColor AccumulatorArmFillColor;
}
