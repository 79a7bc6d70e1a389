/*
 * Quest type for symbol-collection quests. Each server quest state is rebuilt into indexed
 * milestone objects before the base class applies the state. Progress lives in a
 * SingleSymbolQuestProgress that is created once and updated in place afterwards.
 * LoadAssetsForView fetches the quest's UI config from its asset bundle, and the three dialog
 * methods pick a prefab from that config's runtime type. The checks run in the same order in each:
 * single-symbol, multi-symbol, puzzle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using DorveRo.Network.Models;

public class SymbolQuest : Quest
{

    /// <summary>
    /// Holds the same object as QuestProgress with its concrete type. It is assigned only when
    /// SetProgressFromQuestState creates that object.
    /// </summary>
    public SingleSymbolQuestProgress ssQuestProgress;

    public SymbolQuest(PlayerQuestState state) : base(state)
    {

    }

    /// <summary>
    /// Each call replaces QuestMilestones with a new list, so milestones from an earlier state
    /// never remain.
    /// </summary>
    public override void FromQuestState(PlayerQuestState state)
    {
        ParseMilestoneData(state.Milestones);
        base.FromQuestState(state);
    }

    /// <summary>
    /// Every progress update re-parses the whole state rather than applying a partial change.
    /// </summary>
    public override void UpdateQuestProgress(PlayerQuestState progress)
    {
        FromQuestState(progress);
    }

    /**
     *  Parse the payload of milestonedata from the quest state
     *  and apply it to the QuestMilestones list
     */
    public virtual void ParseMilestoneData(List<PlayerQuestState.PlayerMilestoneState> milestones)
    {
        
        List<QuestMilestone> questMilestones = new List<QuestMilestone>();

        // Position in the server list, passed to each milestone; for example, the third milestone
        // gets 2.
        int memberAccum = 0;

        foreach (PlayerQuestState.PlayerMilestoneState milestone in milestones)
        {
            string id = milestone.MilestoneId;
            // Accrued and target are narrowed to int by explicit casts. The target is passed as
            // the argument named progress.
            int accrued = (int)milestone.GoalAccrued;
            int progress = (int)milestone.GoalTarget;
            string prizeType = milestone.PrizeType.ToString();
            int prizeAmount = (int)milestone.PrizeAmount;

            //Add this milestone to the QuestMilestones list
            questMilestones.Add(new SingleSymbolQuestMilestone(
                                    id,
                                    accrued,
                                    progress,
                                    prizeType,
                                    prizeAmount,
                                    memberAccum));

            //Track the index of this milestone
            memberAccum++;
        }

        //Update the milestones list
        QuestMilestones = questMilestones;
    }

    protected override void SetProgressFromQuestState(PlayerQuestState state)
    {
        // The first call creates the progress object; later calls update it in place, so
        // ssQuestProgress keeps pointing at the live object.
        if ( QuestProgress == null )
        {
            QuestProgress = new SingleSymbolQuestProgress(this, state);
            ssQuestProgress = QuestProgress as SingleSymbolQuestProgress;
        }
        else
        {
            QuestProgress.UpdateQuestProgress(state);
        }
    }

    /// <summary>
    /// Adventure state is ignored for this quest type.
    /// </summary>
    protected override void SetProgressFromAdventureState(AdventureStateDTO state)
    {
    }

    /// <summary>
    /// The base load runs first. Readiness is signalled through onAssetsPrepared(true) only when
    /// the bundle exists and the config loads non-null; otherwise nothing here signals it.
    /// </summary>
    public override void LoadAssetsForView()
    {
        base.LoadAssetsForView();

        if (AssetBundleManager.DoesBundleExist(GetAssetBundleName()))
        {
            AssetBundleManager.GetAssetFromBundle<QuestUIConfig>(
                GetAssetBundleName(),
                "questUIConfig",
                (config) =>
                {
                    if (config != null)
                    {
                        this.UIConfig = config;
                        base.onAssetsPrepared(true);
                    }
                }, true, false, true, true);
        }
    }

    /// <summary>
    /// If the config matches none of the three types, no dialog is shown and no error is logged.
    /// </summary>
    public override void ShowIntroductionDialog(){

        //check the progress dialog used by the quest: single slot quests
        //use the old progress dialog
        if (this.UIConfig is SingleSymbolQuestUIConfig)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                            "prefabs/Dialogs/Meta/QuestPlatform/SingleSymbolQuestProgressDialog",
                                                            (progressDialog) =>
            {
                // A direct cast, so a prefab that yields another dialog type throws
                // InvalidCastException.
                SingleSymbolQuestProgressDialog dialog = ((SingleSymbolQuestProgressDialog)progressDialog);
                dialog.SetupDialogForQuest(this);
            });
        }
        else if (this.UIConfig is MultiSymbolV1QuestUIConfig) //else use the new, more generic Progress Dialog
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                            "prefabs/Dialogs/Meta/QuestPlatform/BasicMultiSymbolQuestProgressDialog",
                                                            (progressDialog) =>
            {
                MultiSymbolV1QuestProgressDialog dialog = ((MultiSymbolV1QuestProgressDialog)progressDialog);
                dialog.SetupDialogForQuest(this);
            });
        }
        else if (this.UIConfig is PuzzleQuestUIConfig)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                "prefabs/Dialogs/Meta/QuestPlatform/PuzzleQuestProgresDialog",
                                                (progressDialog) =>
            {
                PuzzleQuestProgressDialog dialog = ((PuzzleQuestProgressDialog)progressDialog);
                dialog.SetupDialogForQuest(this);
            });
        }
    }

    /// <summary>
    /// Uses the same type-to-prefab mapping as ShowIntroductionDialog, but logs an error when no
    /// type matches.
    /// </summary>
    public override void ShowProgressDialog()
    {
        //check the progress dialog used by the quest: single slot quests
        //use the old progress dialog
        if (this.UIConfig is SingleSymbolQuestUIConfig)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                            "prefabs/Dialogs/Meta/QuestPlatform/SingleSymbolQuestProgressDialog",
                                                            (progressDialog) =>
            {
                SingleSymbolQuestProgressDialog dialog = ((SingleSymbolQuestProgressDialog)progressDialog);
                dialog.SetupDialogForQuest(this);
            });
        }
        else if (this.UIConfig is MultiSymbolV1QuestUIConfig) //else use the new, more generic Progress Dialog
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                            "prefabs/Dialogs/Meta/QuestPlatform/BasicMultiSymbolQuestProgressDialog",
                                                            (progressDialog) =>
            {
                MultiSymbolV1QuestProgressDialog dialog = ((MultiSymbolV1QuestProgressDialog)progressDialog);
                dialog.SetupDialogForQuest(this);
            });
        }
        else if (this.UIConfig is PuzzleQuestUIConfig)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                    "prefabs/Dialogs/Meta/QuestPlatform/PuzzleQuestProgresDialog",
                                    (progressDialog) =>
            {
                PuzzleQuestProgressDialog dialog = ((PuzzleQuestProgressDialog)progressDialog);
                dialog.SetupDialogForQuest(this);
            });
        }else{
            Trace.TraceError(string.Format("UICONFIG {0} FOR QUEST {1} IS NOT A VALID SINGLE SYMBOL QUEST",UIConfig.GetType(),UIConfig.QuestTitle));
        }
    }

    /// <summary>
    /// Passes the completed milestone index to the dialog. Each branch also registers a dismiss
    /// callback that calls CheckSupressQueue on GlobalEventManager.
    /// </summary>
    public override void ShowCompletionDialog(int completedMilestoneIndex)
    {
        //check the progress dialog used by the quest: single slot quests
        //use the old progress dialog
        if (this.UIConfig is SingleSymbolQuestUIConfig)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                "prefabs/Dialogs/Meta/QuestPlatform/SingleSymbolQuestProgressDialog",
                                                (progressDialog) =>
            {
                SingleSymbolQuestProgressDialog dialog = ((SingleSymbolQuestProgressDialog)progressDialog);
                dialog.SetupDialogForQuest(this, completedMilestoneIndex);

                dialog.SetDismissedCallback(() =>
                {
                    GlobalEventManager.GetInstance().CheckSupressQueue();
                });
            });
        }
        else if (this.UIConfig is MultiSymbolV1QuestUIConfig) //else use the new, more generic Progress Dialog
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                            "prefabs/Dialogs/Meta/QuestPlatform/BasicMultiSymbolQuestProgressDialog",
                                                            (progressDialog) =>
            {
                MultiSymbolV1QuestProgressDialog dialog = ((MultiSymbolV1QuestProgressDialog)progressDialog);
                dialog.SetupDialogForQuest(this, completedMilestoneIndex);

                dialog.SetDismissedCallback(()=>{
                    GlobalEventManager.GetInstance().CheckSupressQueue();
                });
            });
        }
        else if (this.UIConfig is PuzzleQuestUIConfig)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main",
                                                            "prefabs/Dialogs/Meta/QuestPlatform/PuzzleQuestProgresDialog",
                                                            (progressDialog) =>
            {
                PuzzleQuestProgressDialog dialog = ((PuzzleQuestProgressDialog)progressDialog);
                dialog.SetupDialogForQuest(this, completedMilestoneIndex);

                dialog.SetDismissedCallback(() =>
                {
                    GlobalEventManager.GetInstance().CheckSupressQueue();
                });
            });
        }
    }

    /// <summary>
    /// Prefab path for this quest type's accumulator.
    /// </summary>
    public override string GetAccumulatorAssetPath()
    {
        return "prefabs/accumulator/BaseQuestAccumulator";
    }

}
