/*
 * A quest that can repeat, whose milestones each award a symbol. FromQuestState rebuilds the
 * milestone list from server state before the base class handles that state, and
 * UpdateQuestProgress takes the same path. SetupMysteryBoxes keeps a map of boxes keyed by Id and
 * works out which box was just received. ShowCompletionDialog reports that box to analytics before
 * it opens the dialog. The three dialog methods open the same prefab only when UIConfig is a
 * RepeatableSymbolQuestUIConfig, which LoadAssetsForView loads from the quest's asset bundle.
 */
using DorveRo.Analytics;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Quests;
using DorveRo.Segmentation;
using System;
using System.Collections.Generic;
using System.Linq;

public class RepeatableSymbolQuest : SymbolQuest
{
    public RepeatableSymbolQuest(PlayerQuestState state) : base(state)
    {
        // Set after the base constructor has run.
        isRepeatable = true;
    }

    public List<bool> RewardProgress { get; protected set; }
    public Dictionary<string, MysteryBoxNode> mysteryBoxes { get; protected set; }
    public MysteryBoxNode justRecievedReward { get; protected set; }
    public MysteryBoxNode LastReceivedReward { get; protected set; }

    public override void FromQuestState(PlayerQuestState state)
    {
        // Parsing comes first so that QuestMilestones and RewardProgress already reflect this
        // state when the base method runs.
        ParseMilestoneData(state.Milestones);

        base.FromQuestState(state);
    }

    public override void UpdateQuestProgress(PlayerQuestState progress)
    {
        // Progress updates go through the full rebuild, so milestones are replaced rather than
        // patched in place.
        this.FromQuestState(progress);
    }

    public override void ParseMilestoneData(List<PlayerQuestState.PlayerMilestoneState> milestones)
    {
        var qms = new List<QuestMilestone>();

        string id;
        int progress;
        int requirement;
        string symbol;
        int count;

        // Each milestone's index is its 0-based position in the incoming list; the third milestone
        // gets 2.
        int indexer = 0;
        foreach(var milestone in milestones)
        {
            id = milestone.MilestoneId;
            progress = (int)milestone.GoalAccrued;
            requirement = (int)milestone.GoalTarget;
            symbol = milestone.PrizeType.ToString();
            count = (int)milestone.PrizeAmount;
            qms.Add(new SingleSymbolQuestMilestone(id, progress, requirement, symbol, count, indexer));
            indexer++;
        }

        base.QuestMilestones = qms;

        // Recreated on every parse with five false entries, whatever the number of milestones, so
        // earlier flags are not carried over.
        RewardProgress = new List<bool>();
        for(int i = 0; i < 5; i++)
        {
            this.RewardProgress.Add(false);
        }
    }

    protected override void SetProgressFromQuestState(PlayerQuestState state)
    {
        // The first call creates the progress object and stores the same instance, typed, in
        // ssQuestProgress. Later calls update that instance, so both references stay in step.
        if(this.QuestProgress == null)
        {
            this.QuestProgress = new SingleSymbolQuestProgress(this, state);
            base.ssQuestProgress = this.QuestProgress as SingleSymbolQuestProgress;
        }
        else
        {
            this.QuestProgress.UpdateQuestProgress(state);
        }
    }

    public override void LoadAssetsForView()
    {
        base.LoadAssetsForView();

        // If the bundle is missing, or the loaded config is null, UIConfig is left unchanged and
        // onAssetsPrepared is not called from here.
        if(AssetBundleManager.DoesBundleExist(this.GetAssetBundleName()))
        {
            AssetBundleManager.GetAssetFromBundle<QuestUIConfig>(GetAssetBundleName(), "questUIConfig", config =>
            {
                if(config != null)
                {
                    base.UIConfig = config;
                    base.onAssetsPrepared(true);
                }
            }, true, false, true, true);
        }
    }

    public override void ShowIntroductionDialog()
    {
        if(this.UIConfig is RepeatableSymbolQuestUIConfig)
        {
            // Passes -1 as the milestone index, where ShowCompletionDialog passes the completed
            // one.
            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Meta/QuestPlatform/RepeatableSymbolQuestProgressDialog", d =>
            {
                RepeatableSymbolQuestProgressDialog repeatableSymbolProgressDialog = (RepeatableSymbolQuestProgressDialog)d;
                repeatableSymbolProgressDialog.SetupDialogForQuest(this, -1);
            }, DialogManager.DialogTagEnum.None, null, false);
        }
    }

    public override void ShowProgressDialog()
    {
        if(this.UIConfig is RepeatableSymbolQuestUIConfig)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Meta/QuestPlatform/RepeatableSymbolQuestProgressDialog", dialog =>
            {
                RepeatableSymbolQuestProgressDialog repeatableSymbolProgressDialog = (RepeatableSymbolQuestProgressDialog)dialog;
                repeatableSymbolProgressDialog.SetupDialogForQuest(this, -1);
            }, DialogManager.DialogTagEnum.None, null, false);
        }
    }

    public override void ShowCompletionDialog(Int32 completedMilestoneIndex)
    {
        if(IsQuestComplete())
        {
            // The reward name is the part of the Id after the first underscore, so "box_gold"
            // gives "gold". With no underscore, IndexOf returns -1 and the whole Id is used. If
            // the just-received reward is null or gives an empty name, the name comes from
            // LastReceivedReward instead.
            string reward = justRecievedReward != null ? justRecievedReward.Id.Substring(justRecievedReward.Id.IndexOf("_") + 1) : String.Empty;
            if(String.IsNullOrEmpty(reward))
            {
                reward = LastReceivedReward != null ? LastReceivedReward.Id.Substring(LastReceivedReward.Id.IndexOf("_") + 1) : String.Empty;
            }
            UniversalAnalyticsManager.Instance.LogEventWithParameters(ConfigManager.Analytics.GetCommonTrackingEvent(TrackingCommon.CollectibleAward), new Dictionary<string, string> {
                { "st1", "Games" },
                { "st2", "Events" },
                { "st3", NumericId.ToString() },
                { "n", "collectible_award" },
                { "v", reward }
            }, null);
            LeanplumManager.Instance.Track(LeanplumEventId.RewardReceived, new Dictionary<string, object> {
                { "questId", NumericId },
                { "accumulation", reward }
            });
        }
        if(this.UIConfig is RepeatableSymbolQuestUIConfig)
        {
            DialogManager.GetInstance().ShowDialogInAssetBundle("main", "prefabs/Dialogs/Meta/QuestPlatform/RepeatableSymbolQuestProgressDialog", dialog =>
            {
                RepeatableSymbolQuestProgressDialog repeatableSymbolProgressDialog = (RepeatableSymbolQuestProgressDialog)dialog;
                repeatableSymbolProgressDialog.SetupDialogForQuest(this, completedMilestoneIndex);
                // When the dialog is dismissed, the global event manager re-checks its suppressed
                // queue.
                repeatableSymbolProgressDialog.SetDismissedCallback(() =>
                {
                    GlobalEventManager.GetInstance().CheckSupressQueue();
                });
            }, DialogManager.DialogTagEnum.None, null, false);
        }
    }

    public override string GetAccumulatorAssetPath()
    {
        return "prefabs/accumulator/BaseQuestAccumulator";
    }

    public void SetupMysteryBoxes(List<MysteryBoxNode> boxes)
    {
        // On the first call, or while the map is empty, the map is built straight from boxes. A
        // duplicate Id makes Add throw.
        if(this.mysteryBoxes == null || this.mysteryBoxes.Count == 0)
        {
            var newMysteryBoxes = new Dictionary<string, MysteryBoxNode>();
            foreach(var box in boxes)
            {
                newMysteryBoxes.Add(box.Id, box);
            }
            this.mysteryBoxes = newMysteryBoxes;
        }
        else if(this.mysteryBoxes != null && boxes.Count > 0)
        {
            List<MysteryBoxNode> reverseBoxes = new List<MysteryBoxNode>(boxes);
            //check to see if we have >1 update since we last calculated rewards
            if(reverseBoxes.Count > 1)
            {
                //check to see if we have multiple "lastrewards" since we dont know which is which
                // mysteryBoxes is keyed by each box's Id, so it is looked up by key; a box with a null
                // Id is never in it (a null key cannot be added) and counts as changed.
                Func<MysteryBoxNode, bool> changed = box => box.Id == null || !this.mysteryBoxes.TryGetValue(box.Id, out var known) || box.TimesCollected != known.TimesCollected;
                var changedBoxes = reverseBoxes.Where(changed).Count();
                // When exactly one box is new or has a different TimesCollected from its stored
                // copy, that box counts as the one just received. Example: B goes from 2 to 3
                // while A and C are unchanged, so B is chosen. Otherwise the first box in the list
                // is taken. The comparison must run before the merge below updates the map.
                if(changedBoxes == 1)
                {
                    if(justRecievedReward != null)
                    {
                        // Each branch moves the previous just-received box into LastReceivedReward
                        // before replacing it. A null is never moved, so the older value is kept.
                        LastReceivedReward = justRecievedReward;
                    }
                    justRecievedReward = reverseBoxes.Where(changed).SingleOrDefault();
                }
                else
                {
                    if(justRecievedReward != null)
                    {
                        LastReceivedReward = justRecievedReward;
                    }
                    justRecievedReward = reverseBoxes.First();
                }
            }
            else
            {
                if(justRecievedReward != null)
                {
                    LastReceivedReward = justRecievedReward;
                }
                // A single-box update is taken as the received reward without any comparison.
                justRecievedReward = reverseBoxes.First();
            }

            // Merge step: boxes with a known Id overwrite the stored entry and new Ids are added.
            // Ids missing from boxes keep their old entries.
            foreach(var box in boxes)
            {
                //check to see if we have updated mysterybox - so add it to the list
                if(this.mysteryBoxes.ContainsKey(box.Id))
                {
                    this.mysteryBoxes[box.Id] = box;
                }
                else
                {
                    this.mysteryBoxes.Add(box.Id, box);
                }
            }
        }
    }
    public override void ResetQuest()
    {
        //Reset all milestones to 0
        foreach(SingleSymbolQuestMilestone milestone in this.QuestMilestones)
        {
            // Only milestone progress is reset. RewardProgress and the mystery box state are left
            // as they are.
            milestone.ResetProgress();
        }
    }
}
