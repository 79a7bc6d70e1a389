/*
 * Drives quest presentation on top of QuestManager, which SetupQuestController must supply before
 * any other call. LoadData starts bundle downloads, and PrepareQuestForView waits for a quest's
 * bundle to download and its view assets to load. The time helpers measure remaining time against
 * server-corrected UTC. An active adventure takes priority over ordinary quests in these checks.
 * Most other methods are empty hooks or coroutines that yield once, for subclasses to fill.
 */
using DorveRo.Network.Models;
using DorveRo.Network.Models.Quests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using DebugTrace = System.Diagnostics.Trace;

public class QuestController : MonoBehaviour
{
    public BaseQuestAccumulator QuestAccumulator { get; protected set; }
	protected bool questAccumulatorReadyForCompletionDialog = false;

    protected QuestManager questManager;

    public QuestCelebrationFactory CelebrationFactory;
	
	public virtual void ShowIntroductionDialog(string questKey = "")
	{
	}
	
	public virtual void ShowProgressDialog(string questKey = "")
	{
	}
	
	public virtual void ShowCompletionDialog(int completedMilestoneIndex, string questKey = "")
	{
	}

    public virtual void SetupQuestController(QuestManager man)
	{
        questManager = man;
	}

    public void LoadData()
    {
        // Starting every download here means PrepareQuestForView usually finds a bundle already
        // cached or downloading instead of starting one itself.
        foreach(var quest in questManager.GetCurrentQuests())
        {
            quest.DownloadQuestAssetBundle();
        }
        if(questManager.HasActiveAdventure)
        {
            var adventure = questManager.GetActiveAdventure();
            adventure.DownloadAdventureAssetBundle();
        }
    }

    public virtual void SetupMysteryBoxes(List<MysteryBoxNode> boxes)
    {
    }

    public virtual void StartQuestController(List<PlayerQuestState> states)
    {
    }

    public virtual void UpdateQuests(List<PlayerQuestState> states)
    {
    }

    public virtual void StartAdventureTime(AdventureStartupDTO startup)
    {
    }

    public virtual void UpdateAdventure(AdventureCommonDTO state)
    {
    }

    public virtual bool IsQuestSystemAvaiableForView(SubViewController view)
    {
        return true;
    }


    public virtual Quest GetCurrentQuest(string questKey = "")
    {
        // With an empty key this returns the only loaded quest when exactly one exists; see
        // QuestManager.GetCurrentQuest.
        return questManager.GetCurrentQuest(questKey);
    }
    
    public virtual AdventureQuest GetCurrentAdventure()
    {
        return questManager.HasActiveAdventure ? questManager.GetActiveAdventure() : null;
    }

    public virtual bool IsQuestReady(string key = "")
    {
        return questManager.IsReady(key);
    }
    
    public virtual bool IsCurrentQuestActive(string key = "")
    {
        // While an adventure is set, this reports active without checking any quest or the
        // adventure's end date.
        if(questManager.HasActiveAdventure)
        {
            var adventure = questManager.GetActiveAdventure();
            return (adventure != null);
        }
        
        var quest = GetCurrentQuest(key);

        if (quest == null)
            return false;
        
        if (!quest.isActive)
            return false;
        
        DateTime nowUtc = DateTime.UtcNow;
        // ServerTimeDelta turns local UTC into estimated server time. A quest whose EndDate was
        // never set (DateTime.MinValue) always compares as ended.
        DateTime nowCorrected = nowUtc.Add(questManager.ServerTimeDelta);

        // we need to check a few things here...
        // a) does the quest exist?
        // b) is the quest active?
        // c) is the quest's end date greater than the amended UTC time?
        return quest.EndDate > nowCorrected;
    }
    
    public virtual TimeSpan CurrentQuestTimeLeft(string key = "")
    {
        if(questManager.HasActiveAdventure)
        {
            var adventure = questManager.GetActiveAdventure();
            // Adventure time wins over any quest, and a past end date is clamped to zero rather
            // than returned negative.
            TimeSpan adventureTimeLeft = adventure.EndDate - DateTime.UtcNow.Add(questManager.ServerTimeDelta);

            if(adventureTimeLeft.TotalSeconds > 0)
                return adventureTimeLeft;
            
            return new TimeSpan();
        }
        var quest = GetCurrentQuest(key);

        if(quest != null)
        {
            TimeSpan timeLeft = quest.EndDate - DateTime.UtcNow.Add(questManager.ServerTimeDelta);

            if (timeLeft.TotalSeconds > 0)
                return timeLeft;
        }

        // No quest for the key, or a quest already past its end, also gives zero.
        return new TimeSpan(0, 0, 0);
    }

    public virtual string CurrentQuestTimeLeftString(string key = "")
    {
        var questTimespan = CurrentQuestTimeLeft(key);
        var timeString = string.Empty;

        // Only the largest nonzero unit is shown. For example, 2 days 5 hours gives "2 DAYS", 1
        // day 3 hours gives "1 DAY", 3 hours 40 minutes gives "3 HOURS" and 1 minute 30 seconds
        // gives "1 MINUTE". CurrentQuestTimeLeft never returns a negative span, so Days is never
        // below zero, and an ended quest prints "0 SECONDS".
        if (questTimespan.Days > 1)
        {
            timeString += questTimespan.Days + " DAYS";
        }
        else if(questTimespan.Days == 1)
        {
            timeString += questTimespan.Days + " DAY";
        }
        else if(questTimespan.Days == 0)
        {
            if(questTimespan.Hours == 0)
            {
                if(questTimespan.Minutes == 0)
                {
                    timeString += string.Format("{0} SECONDS", questTimespan.Seconds.ToString());
                }
                else 
                {
                    string minuteString = "MINUTES";
                    if(questTimespan.Minutes == 1)
                    {
                        minuteString = "MINUTE";
                    }
                    timeString += string.Format("{0} {1}", questTimespan.Minutes.ToString(), minuteString);
                }
            }
            else 
            {
                string hourString = "HOURS";
                if(questTimespan.Hours == 1)
                {
                    hourString = "HOUR";
                }
                timeString += string.Format("{0} {1}", questTimespan.Hours.ToString(), hourString);
            }
        }
        return timeString;
    }

	public virtual IEnumerator coHandleGameResult()
    {
        yield return null;
    }

    public virtual IEnumerator coProcessSymbolCollection()
    {
        yield return null;
    }

	/// <summary>
	/// Runs only when no adventure is active and expects GetCurrentQuest to find a quest for the
	/// key. A missing bundle marks the quest inactive. Otherwise it starts a download if none is
	/// running, waits for it, then calls LoadAssetsForView and waits for readiness. Either wait
	/// marks the quest inactive on timeout, so callers check isActive afterwards.
	/// </summary>
	public IEnumerator Base_QuestController_PrepareQuestForView(SubViewController view, string key = "")
	{
        if(!questManager.HasActiveAdventure)
        {
            Quest quest = GetCurrentQuest(key);

            // DONT DO ANYTHING IF THE QUEST ISN'T ACTIVE!!!!
            if (!quest.isActive)
                yield break;

            if(!AssetBundleManager.DoesBundleExist(quest.GetAssetBundleName())){
                DebugTrace.TraceWarning("There is a problem with QUEST ID {0}", quest.GetAssetBundleName());
                quest.isActive = false;
                yield break;
            }
            
            // One timer covers both waits and is not reset between them, so 15 seconds is the
            // combined budget. A 10-second download leaves about 5 seconds for loading.
            float currentLoadTime = 0.00f;

            if(!quest.Downloaded && AssetBundleManager.IsBundleDownloading(quest.GetAssetBundleName()))
            {
                DebugTrace.TraceInformation("PrepareQuestForView - Quest not downloaded yet, but is currently downloading.");
            }
            else if(!quest.Downloaded && !AssetBundleManager.IsBundleDownloading(quest.GetAssetBundleName()))
            {
                DebugTrace.TraceInformation("PrepareQuestForView - Quest not downloaded yet, initiating download.");
                quest.DownloadQuestAssetBundle();
            }

            if(!quest.Downloaded && AssetBundleManager.IsBundleDownloading(quest.GetAssetBundleName()))
            {
                while (!quest.Downloaded)
                {
                    // unscaledDeltaTime keeps counting real time even when Time.timeScale is
                    // slowed or zero.
                    currentLoadTime += Time.unscaledDeltaTime;
                    if (currentLoadTime > 15)
                    {
                        // Something is wrong, download is doomed to fail. Ending Quest as precaution
                        DebugTrace.TraceWarning("PrepareQuestForView - Failure to download, download timed out!");
                        quest.isActive = false;
                        break;
                    }
                    yield return null;
                }
                DebugTrace.TraceInformation("PrepareQuestForView - Quest Asset Downloaded!");
            }
            
            if(quest.isActive)
            {
                quest.LoadAssetsForView();
                // The wait ends once either Prepared or AssetsReadyForView is true. With the base
                // Prepared, which already requires the flag, this amounts to waiting for the
                // subclass to report its assets ready through onAssetsPrepared.
                while (!quest.Prepared && !quest.AssetsReadyForView)
                {
                    currentLoadTime += Time.unscaledDeltaTime;

                    if(currentLoadTime > 15)
                    {
                        // Something is wrong, download is doomed to fail. Ending Quest as precaution
                        quest.isActive = false;
                        yield break;
                    }

                    yield return null;
                }
            }
        }
	}

    public virtual IEnumerator PrepareQuestForView(SubViewController view, string key = "")
    {
        // Runs the base preparation as a nested coroutine and resumes when it finishes. Overrides
        // can still reach that logic through its separate name.
        yield return StartCoroutine(Base_QuestController_PrepareQuestForView(view, key));
    }

	public virtual void CleanUpQuestAssets()
	{
    }
    
    public virtual IEnumerator CreateAdventureAccumulator(ViewController view, AdventureQuest adventure = null)
	{
		yield return null;
	}

    public virtual IEnumerator CreateQuestAccumulator(ViewController view, Quest quest = null)
    {
        yield return null;
    }

    public virtual IEnumerator coUpdateForNextMilestone(int milestone = -1, string key = "")
    {
        yield return null;
    }


    // Milestone / Quest Complete Celebrations
    public virtual GameObject GetMilestoneTransitionPrefab()
    {
        return null;
    }

    // special case needed for Mystery Box
    public virtual void PlayAccumulatorResetSound()
    {
    }

    public virtual IEnumerator PlayQuestMilestoneCompleteEffect()
    {
        yield return null;
    }

    public virtual IEnumerator PlayQuestCompleteEffect()
    {
        yield return null;
    }
}
