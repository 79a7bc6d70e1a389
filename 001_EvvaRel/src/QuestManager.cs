/*
 * Keeps the loaded quests in a dictionary keyed by string, an optional active adventure, the
 * mystery box nodes and the offset between server and local clocks. While an adventure is set,
 * IsReady answers for it instead of the quests. GetInstance returns the single shared instance
 * through the base Manager helper and the static field.
 */
using System.Collections.Generic;
using DorveRo.Utilities;
using DorveRo.Network.Models.Quests;
using System;
using DorveRo.Network;

public class QuestManager : Manager
{
    private static QuestManager instance;
    AdventureQuest _activeAdventure;

    private Dictionary<string, Quest> CurrentQuests = new Dictionary<string, Quest>();
    private List<MysteryBoxNode> _mysteryBoxNodes;

    public static QuestManager GetInstance()
    {
        return GetInstance<QuestManager>(ref instance);
    }
    
    public TimeSpan ServerTimeDelta { get; private set; }
    public bool HasActiveAdventure
    {
        get
        {
            return _activeAdventure != null;
        }
    }
    
    public bool IsReady(string questName = "")
    {
        if (HasActiveAdventure )
        {
            return _activeAdventure.Prepared;
        }
        
        // With an empty name every quest must be Prepared. The loop stops at the first one that is
        // not, and an empty dictionary gives false.
        if (questName == String.Empty)
        {
            bool result = false;
            foreach (var quest in CurrentQuests) 
            {
                result = quest.Value.Prepared;
                if (!result)
                    break;
            }
            return result;
        }
        if (CurrentQuests.ContainsKey(questName))
            return CurrentQuests[questName].Prepared;
        return false;
    }

    public int MysteryBoxCount
    {
        get
        {
            if(_mysteryBoxNodes != null)
            {
                return _mysteryBoxNodes.Count;
            }
            return 0;
        }
    }

    public MysteryBoxNode BoxNode(int index)
    {
        // Requires AddMysteryBoxes to have run. With three nodes, indices 0 to 2 return a node and
        // 3 returns null.
        if (_mysteryBoxNodes.Count - 1 >= index)
        {
            return _mysteryBoxNodes[index];
        }
        return null;
    }

    public List<MysteryBoxNode> MysteryBoxNodes
    {
        get 
        { 
            return _mysteryBoxNodes; 
        }
    }

    public void AddMysteryBoxes(List<MysteryBoxNode> nodes)
    {
        // Stores the caller's list itself, so later changes to it show in MysteryBoxNodes and
        // MysteryBoxCount.
        _mysteryBoxNodes = nodes;
    }

    public void ClearCurrentQuests()
    {
        CurrentQuests.Clear();
    }
    
    public void ClearAdventure()
    {
        _activeAdventure = null;
    }

    public void AddQuest(String questKey, Quest quest)
    {
        // Dictionary.Add throws on a key already present, so re-adding under the same key needs
        // ClearCurrentQuests first.
        CurrentQuests.Add(questKey, quest);
    }

    public void AddAdventure(AdventureQuest adventure)
    {
        _activeAdventure = adventure;
    }
    
	public AdventureQuest GetActiveAdventure()
	{
        return _activeAdventure;
	}

    public Quest GetCurrentQuest(string questTypeKey = "") 
    {
        // An exact key match wins. Otherwise an empty key falls back to the only quest when
        // exactly one is stored, and everything else gives null.
        if (CurrentQuests.ContainsKey(questTypeKey))
            return CurrentQuests[questTypeKey];
        else if (questTypeKey == String.Empty && CurrentQuests.Count == 1)
        {
            foreach (var pair in CurrentQuests)
            {
                return pair.Value;
            }
            return null;
        }

        return null;
    }

    public Dictionary<string, Quest>.ValueCollection GetCurrentQuests()
    {
        return CurrentQuests.Values;
    }

    public Quest GetQuestInList( string questId )
    {
        if( CurrentQuests.ContainsKey( questId ) )
            return CurrentQuests[ questId ];

        return null;
    }

	public void SetServerTime(DateTime serverTime) 
    {
        DateTime now = DateTime.UtcNow;
        DateTime serverAdjusted = serverTime;

        // The delta is positive when the server clock is ahead: a server time 5 seconds past local
        // UTC gives +5 seconds, which callers add to DateTime.UtcNow. The subtraction ignores
        // DateTime.Kind, so serverTime must already be UTC.
        ServerTimeDelta = (serverAdjusted - now);
	}
	
	public double GetServerTimeDeltaSeconds() 
    {
		return ServerTimeDelta.TotalSeconds;
	}
}
