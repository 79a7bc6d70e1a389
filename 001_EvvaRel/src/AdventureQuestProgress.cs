using DorveRo.Network.Models;

/// <summary>
/// Class to control the goals, states, stages, and terminal things about an adventure quest
/// </summary>
public class AdventureQuestProgress
{
    public delegate void OnNodeProgress( AdventureNodeProgress progress );
    public delegate void OnCompletion();
    public delegate void OnCollection( long collectedCredits );

    public event OnNodeProgress OnNodeAdvanced;
    public event OnCompletion OnStageComplete;
    public event OnCompletion OnAdventureComplete;
    public event OnCompletion OnNodeComplete;
    public event OnCollection OnCreditsCollected;

    private bool _isCheat;

    private int _stageIndex;
    private int _nodeIndex;
    private int _totalNodesInCurrentStage;
    private int _totalStages;

    public int CurrentStageIndex
    {
        get { return _stageIndex; }
    }
    public int CurrentNodeIndex
    {
        get { return _nodeIndex; }
    }

    public int TotalNodesInCurrentStage
    {
        get { return _totalNodesInCurrentStage; }
    }
    public int TotalStages
    {
        get { return _totalStages; }
    }

    // Expose if the current stage intro dialog has been triggered and the intro has been seen, without regard to specifically which one is current
    public bool HasSeenCurrentStageIntro { get; protected set; }
    public bool IsInCompleteState
    {
        // All four counters are -1 only after a completed state is read in, which marks the whole
        // adventure finished.
        get { return _stageIndex == -1 && _nodeIndex == -1 && _totalNodesInCurrentStage == -1 && _totalStages == -1; }
    }
    public AdventureQuest Adventure { get; protected set; }
    public AdventureNodeProgress CurrentNodeProgress { get; protected set; }
   
    public AdventureQuestProgress( AdventureQuest adventure, AdventureStateDTO state )
	{
        Adventure = adventure;
        HasSeenCurrentStageIntro = false;

        InitializeWithProgress( state );
	}

    public void ToggleIntroSeen( bool value ) 
    {
        HasSeenCurrentStageIntro = value;
    }

    private void InitializeWithProgress(AdventureStateDTO state)
    {
        // Read in the stage state if there is one
        if ( state.PossibleStageState != null ) 
        {
            UpdateStageState( state.PossibleStageState );

            // If the current stage has acculmulted some amount of progress, we can consider assume we already launch its Stage intro dialog
            HasSeenCurrentStageIntro = ( CurrentNodeProgress.GoalAccrued > 0 );
        }

        if ( state.Complete ) 
        {
            _totalStages = -1;
            _totalNodesInCurrentStage = -1;
            _stageIndex = -1;
            _nodeIndex = -1;

            HasSeenCurrentStageIntro = true;
        }
    }

    public void UpdateAdventureState( AdventureStateDTO state )
    {
        // Stage completion is signalled only when someone listens for it; the stage state is
        // always applied.
        if ( state.PossibleStageState != null ) 
        {
            if ( _stageIndex != state.PossibleStageState.CurrentStageIndex && OnStageComplete != null ) 
            {
                OnStageComplete();
            }

            UpdateStageState( state.PossibleStageState );
        }
    }

    public void UpdateStageState( AdventureStageStateDTO stageState )
    {
        _totalStages = stageState.StageCount;
        _totalNodesInCurrentStage = stageState.StageNodeCount;
        _stageIndex = stageState.CurrentStageIndex;
        _nodeIndex = stageState.CurrentNodeIndex;

        CurrentNodeProgress = new AdventureNodeProgress( stageState.CurrentNodeState, _nodeIndex );
    }

    public void UpdateNodeProgress( AdventureNodeProgressDTO nodeProgress )
    {
        if ( nodeProgress.Complete && OnNodeComplete != null ) 
        {
            // Fires only when the node reports complete and accrued exactly equals the target.
            if ( nodeProgress.GoalAccrued == nodeProgress.GoalTarget ) 
            {
                OnNodeComplete();
            }
        }

        // The new progress is built from the previous node progress merged with the update.
        CurrentNodeProgress = new AdventureNodeProgress( CurrentNodeProgress, nodeProgress );

        if ( OnNodeAdvanced != null ) 
        {
            OnNodeAdvanced( CurrentNodeProgress );
        }
    }

    public void UpdateAdventureProgress( AdventureCollectDTO progress )
    {
        // Be sure we store the new state of the adventure
        if ( progress.NewState != null ) {
            UpdateAdventureState( progress.NewState );
        }

        if ( OnCreditsCollected != null && progress.CreditsCollected > 0 ) 
        {
            OnCreditsCollected( progress.CreditsCollected );
        }
        else if( OnCreditsCollected != null && progress.CreditsCollected == 0 && _isCheat && progress.NewState != null ) 
        {
            OnCreditsCollected( 100L );
        }

        if ( progress.AdventureComplete && OnAdventureComplete != null ) 
        {
            OnAdventureComplete();
        }
    }
}
