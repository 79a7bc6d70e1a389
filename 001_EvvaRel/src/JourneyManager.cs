/*
 * Keeps the client's journey state: the server's journey summary, the locally chosen journey path
 * and its strip data, the server journey id and the offset between server and local clocks. The
 * first summary given to setInfoModel becomes the stored model and later ones are merged into it.
 * Every query reads that model and returns a default with a traced error when the model or the
 * journey is missing. getActiveJourney chooses between the summary, the server id and a fixed
 * fallback by checking whether the local, server and summary names agree.
 */
using UnityEngine;
using System.Diagnostics;
using System;
using DorveRo.Network;
using DorveRo.Network.Models.Challenges;

/// <summary>
/// Information about the quests you can push forward
/// </summary>

public class JourneyManager : Manager
{
	/// <summary>
	/// Static slot passed by reference to the Manager base helper in GetInstance.
	/// </summary>
	private static JourneyManager instance = null;
	private JourneySummary JourneySummary;
	private string CurrentLocalJourney;
	private string CurrentServerJourney;
	private StripData CurrentLocalJourneyData;
	/// <summary>
	/// Server time minus local UTC time, set by SetServerTime; it stays zero until that is called.
	/// </summary>
	private TimeSpan ServerTimeDelta;
    private bool JourneysDisabled = false;

    /// <summary>
    /// True only when both the local journey path and the server journey id are non-empty.
    /// </summary>
    private bool _localAndServerJourneysExist
    {
        get { return !string.IsNullOrEmpty(CurrentLocalJourney) && !string.IsNullOrEmpty(CurrentServerJourney); }
    }
    
    /// <summary>
    /// With both local and server journeys set, this requires the name after the first slash of the
    /// local path to equal the lowercased server id and the lowercased summary ActiveJourney. The
    /// local name is not lowercased, so it must already be lowercase to match. With either one
    /// unset the check passes.
    /// </summary>
    private bool DoesInfoModelMatchLocal()
    {
        if (_localAndServerJourneysExist)
        {
            bool InfoModelExists = JourneySummary != null;
            string localName = ExtractJourneyNameFromPath();
            string serverName = CurrentServerJourney.ToLower();
            // Without a summary this is empty, so the comparison fails whenever the other two
            // names are set.
            string UserCreds = InfoModelExists ? JourneySummary.ActiveJourney.ToLower() : String.Empty;

            return localName == serverName && serverName == UserCreds;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Takes the word characters after the first slash, so "_journeys/alpha" gives "alpha"; a path
    /// with no slash yields an empty string because the group did not match. It is only called once
    /// CurrentLocalJourney is known to be non-empty.
    /// </summary>
    private string ExtractJourneyNameFromPath()
    {
        string regexPattern = @"/(\w+)";
        var match = System.Text.RegularExpressions.Regex.Match(CurrentLocalJourney, regexPattern);
        return match.Groups[1].Value;
    }

    public static JourneyManager GetInstance()
    {
        return GetInstance<JourneyManager>(ref instance);
    }


	public virtual void setInfoModel(JourneySummary mod)
	{
		handleJourneyInfoModelDeltas(mod);
	}

    /// <summary>
    /// DateTime subtraction ignores Kind, so the delta only measures the clock offset when
    /// serverTime is UTC; a server five minutes ahead gives +00:05:00.
    /// </summary>
    public void SetServerTime(DateTime serverTime)
    {
        DateTime localTime = System.DateTime.UtcNow;
        DateTime foreignTime = serverTime;

        ServerTimeDelta = foreignTime - localTime;
    }

	public virtual string getCurrentJourney()
	{
		return CurrentLocalJourney;
	}
	public virtual string getCurrentServerJourney()
	{
		return CurrentServerJourney;
	}

	public virtual void setCurrentJourney(string currentJourney)
	{
		CurrentLocalJourney = currentJourney;
	}
	public virtual StripData getCurrentJourneyData()
	{
		return CurrentLocalJourneyData;
	}
	public virtual void setCurrentJourneyData(StripData currentJourney)
	{
		CurrentLocalJourneyData = currentJourney;
		// Also records the strip's ServerId as the server journey, which feeds
		// _localAndServerJourneysExist.
		CurrentServerJourney = currentJourney.ServerId;
	}

	public virtual string getActiveJourney()
	{
        // Priority: the summary's ActiveJourney when a summary exists and agrees with the local
        // and server names; otherwise the server id when both local and server are set; otherwise
        // a traced error and a fixed fallback name. A summary with no local or server journey set
        // counts as agreeing.
        var InfoModelExists = JourneySummary != null;
        var CredMatchLocalData = DoesInfoModelMatchLocal();

        if (InfoModelExists && CredMatchLocalData)
        {
            string text =
                string.Format("Current Local :: {0}\nCurrent Server :: {1}\nCurrent InfoModel :: {2}",
                    CurrentLocalJourney, CurrentServerJourney, JourneySummary.ActiveJourney);

            System.Console.WriteLine(text);
            UnityEngine.Debug.LogWarning(text);

            return JourneySummary.ActiveJourney;
        }

		if(_localAndServerJourneysExist)
        {
			return CurrentServerJourney;
		}

        Trace.TraceError("getActiveJourney called when journeys is not active");
		return "MyStrip";
	}
	
	public virtual int getActiveJourneyId()
	{
		// Returns the position of ActiveJourney in AvailableJourneys using an exact,
		// case-sensitive name match. With no summary or no match it traces an error and returns 0,
		// which is also the index of the first journey.
		if(JourneySummary != null)
		{
			int index = -1;
			foreach(JourneyUnlock journey in JourneySummary.AvailableJourneys)
			{
				index = index + 1;
				if(JourneySummary.ActiveJourney == journey.Name)
				{
					return index;
				}
			}
		}
		Trace.TraceError("getActiveJourneyId called when journeys is not active");
		return 0;
	}
	
	public virtual bool isJourneysActive()
	{
		// Needs a loaded summary, no client-side disable, and the summary's JourneysEnabled flag.
		if(JourneySummary != null && JourneysDisabled == false)
        {
			return JourneySummary.JourneysEnabled;
		}
		return false;
	}
	
	public virtual void setJourneysActive(bool active)
	{
        JourneysDisabled = true;
    }
	
	public virtual bool setActiveJourney(string activeJourney, int currentChallenge = 1)
	{
		//check if is a valid Journey
		if(JourneySummary != null)
		{
			// Only a listed and unlocked journey is accepted. The change is made on the summary
			// alone, so the local path and server id are untouched.
			if(getIsJourneyAvailable(activeJourney))
			{
				JourneySummary.ActiveJourney = activeJourney;
				return true;
			}
			else
			{
				Trace.TraceError("Attempt to set "+activeJourney+" as Active Journey. "+ activeJourney + " Does not exist");
				return false;
			}


		}
		return false;
	}
	
	/// <summary>
	/// Matches names case-insensitively and returns the first match's Unlocked flag, so a listed
	/// but locked journey is reported as unavailable.
	/// </summary>
	public virtual bool getIsJourneyAvailable(string currentJourney)
	{
		if(JourneySummary != null)
		{
			foreach(JourneyUnlock journey in JourneySummary.AvailableJourneys)
			{
				if(currentJourney.ToLower() == journey.Name.ToLower())
				{
					return journey.Unlocked;
				}
			}
		}
		return false;
	}

	public virtual int getJourneyFeatureUnlockLevel()
	{
        if (JourneySummary != null)
        {
            // Finds the lowest UnlockLevel across all journeys; for example levels 12, 8 and 20
            // give 8. An empty list or no summary gives 5.
            int minUnlockLevel = int.MaxValue;
            foreach (JourneyUnlock journey in JourneySummary.AvailableJourneys)
            {
                if (journey.UnlockLevel < minUnlockLevel)
                {
                    minUnlockLevel = journey.UnlockLevel;
                    
                }
            }
            if (minUnlockLevel == int.MaxValue)
            {
                return 5;
            }
            else
            {
                return minUnlockLevel;
            }
        }
        return 5;
	}

	public virtual TimeSpan getTimeRemainingInJourney(string currentJourney)
	{
		if(currentJourney != null)
		{
			if(JourneySummary != null)
			{
				foreach(JourneyUnlock journey in JourneySummary.AvailableJourneys)
				{
					if(journey.Name != null && currentJourney.ToLower() == journey.Name.ToLower())
					{						
						// This is the lock date minus the server time (local UTC plus the server
						// delta). It is positive before the lock date; for example, 2 hours before
						// the lock date it gives 2:00:00.
						return journey.LockDate - (DateTime.UtcNow + ServerTimeDelta);
					}
				}
				Trace.TraceError("Journey: "+ currentJourney +" not found in journeys list");
				return new TimeSpan();
			}
			else
			{
				Trace.TraceError("Attempt to get time remaining in "+currentJourney+". "+ currentJourney + " Does not exist");
			}
		}
		return new TimeSpan();
	}

	public virtual int[] getChallengeCompletePercent(string currentJourney)
	{
		// Each slot holds the floor percentage for bronze, silver and gold stars, with Current
		// equal to Max counted as 100. For example 3 of 7 gives floor(42.86) = 42, and 1 of 200
		// gives floor(0.5) = 0, which the checks below raise to 1 so that any earned star shows
		// progress. Every failure path returns all zeros.
		int[] ret = new int[3];
		if(currentJourney != null)
		{
			if(JourneySummary != null)
			{
				// Journey names compare case-insensitively, and entries with a null name are
				// skipped.
				foreach(JourneyProgress progess in JourneySummary.JourneyProgress)
				{
					if(progess.Journey != null)
					{
						if(progess.Journey.ToLower() == currentJourney.ToLower())
						{
							ret[0] = progess.BronzeStars.Current == progess.BronzeStars.Max 
							? 100 
							: Math.Floor(progess.BronzeStars.Current.AsDouble() / 
							             progess.BronzeStars.Max.AsDouble() * 100d).AsInt();
							
							
							ret[1] = progess.SilverStars.Current == progess.SilverStars.Max 
							? 100 
							: Math.Floor(progess.SilverStars.Current.AsDouble() / 
							             progess.SilverStars.Max.AsDouble() * 100d).AsInt();
							
							ret[2] = progess.GoldStars.Current == progess.GoldStars.Max 
							? 100 
							: Math.Floor(progess.GoldStars.Current.AsDouble() / 
							             progess.GoldStars.Max.AsDouble() * 100d).AsInt();
							
							if(ret[0] == 0 && progess.BronzeStars.Current.AsDouble() >= 1 )
							{
								ret[0] = 1;
							}
							
							if(ret[1] == 0 && progess.SilverStars.Current.AsDouble() >= 1 )
							{
								ret[1] = 1;
							}
							
							if(ret[2] == 0 && progess.GoldStars.Current.AsDouble() >= 1 )
							{
								ret[2] = 1;
							}
							
							return ret;
						}
					}
				}
				Trace.TraceError("Journey: "+ currentJourney +" not found in journeys list");
				return ret;
			}
			else
			{
				Trace.TraceError("Attempt to get progress info for "+currentJourney+". Journeys not initilized");
				return ret;
			}
		}
		return ret;
	}

	public virtual int[] getChallengeCompleteValues(string currentJourney)
	{
		// Returns the raw Current counts in bronze, silver, gold order, or zeros when the journey
		// or summary is missing.
		int[] ret = new int[3];
		if(currentJourney != null)
		{
			if(JourneySummary != null)
			{
				foreach(JourneyProgress progess in JourneySummary.JourneyProgress)
				{
					// Like the percent version this skips a null journey name.
					if(progess.Journey != null && progess.Journey.ToLower() == currentJourney.ToLower())
					{
						ret[0] = progess.BronzeStars.Current;
						ret[1] = progess.SilverStars.Current;
						ret[2] = progess.GoldStars.Current;
						return ret;
					}
				}
				Trace.TraceError("Journey: "+ currentJourney +" not found in journeys list");
				return ret;
			}
			else
			{
				Trace.TraceError("Attempt to get progress info for "+currentJourney+". Journeys not initilized");
				return ret;
			}
		}
		return ret;
	}	

	public virtual int getUnlockLevel(string currentJourney)
	{
		// Returns the matching journey's UnlockLevel, -1 when the summary lacks the journey, and
		// -2 when no summary is loaded.
		int ret = 0;
		if(JourneySummary != null)
		{
			foreach(JourneyUnlock journey in JourneySummary.AvailableJourneys)
			{
				if(journey.Name.ToLower() == currentJourney.ToLower())
				{
					ret = journey.UnlockLevel;
					return ret;
				}
			}
			Trace.TraceError("Journey: "+ currentJourney +" not found in journeys list");
			return -1;
		}
		else
		{
			Trace.TraceError("Attempt to get unlock info for "+currentJourney+". Journeys not initilized");
		}
		return -2;
	}

	/// <summary>
	/// The first call stores the given summary as it is. Later calls merge: ActiveJourney changes
	/// only when the delta has one, and unlock and progress entries are updated in place where the
	/// names match exactly (case-sensitive). Entries whose names are not already present are not
	/// added.
	/// </summary>
	public virtual void handleJourneyInfoModelDeltas(JourneySummary deltas)
	{
		if(JourneySummary != null)
		{ //Journeys data already loaded
			if(deltas.ActiveJourney != null)
			{
				JourneySummary.ActiveJourney = deltas.ActiveJourney;
			}
			if(deltas.AvailableJourneys != null)
			{
				foreach(JourneyUnlock deltaUnlock in deltas.AvailableJourneys)
				{ //for each returned model
					foreach(JourneyUnlock Unlock in JourneySummary.AvailableJourneys)
					{ //for each existing model
						if(deltaUnlock.Name == Unlock.Name)
						{//if names are the same
							//apply the delta (change to all variables) to the existing model
							Unlock.LockDate = deltaUnlock.LockDate;
							Unlock.UnlockDate = deltaUnlock.UnlockDate;
							Unlock.Unlocked = deltaUnlock.Unlocked;
							Unlock.UnlockLevel = deltaUnlock.UnlockLevel;
						}
					}
				}
			}
			if(deltas.JourneyProgress != null)
			{
				foreach(JourneyProgress deltaProgress in deltas.JourneyProgress)
				{ //for each returned model
					foreach(JourneyProgress progress in JourneySummary.JourneyProgress)
					{ //for each existing model
						if(deltaProgress.Journey == progress.Journey)
						{//if names are the same
							// apply the delta (change to all variables) to the existing model
							progress.BronzeStars = deltaProgress.BronzeStars;
							progress.SilverStars = deltaProgress.SilverStars;
							progress.GoldStars = deltaProgress.GoldStars;
						}
					}
				}
			}
			// Copied even when the rest of the delta is empty, so every delta sets the enabled
			// flag.
			JourneySummary.JourneysEnabled = deltas.JourneysEnabled;
			
		}
		else
		{
			JourneySummary = deltas;

		}
	}

	/// <summary>
	/// Returns the name of the first journey whose UnlockLevel equals level exactly, or null with a
	/// traced error.
	/// </summary>
	public virtual string getJourneyUnlockedAtLevel(int level)
	{
		string ret = null;
		if(JourneySummary != null)
		{
			foreach(JourneyUnlock journey in JourneySummary.AvailableJourneys)
			{
				if(journey.UnlockLevel == level)
				{
					ret = journey.Name;
					return ret;
				}
			}
			Trace.TraceError("No Journey unlocked at level "+ level);
			return ret;
		}
		else
		{
			Trace.TraceError("Attempt to get unlock info for level "+ level +". Journeys not initilized");
		}
		return ret;
	}

	/// <summary>
	/// Runs the same exact-level search and returns only whether a match exists.
	/// </summary>
	public virtual bool isJourneyUnlockedAtLevel(int level)
	{
		if(JourneySummary != null)
		{
			foreach(JourneyUnlock journey in JourneySummary.AvailableJourneys)
			{
				if(journey.UnlockLevel == level)
				{
					return true;
				}
			}
			return false;
		}
		else
		{
			Trace.TraceError("Attempt to get unlock info for level "+ level +". Journeys not initilized");
		}
		return false;
	}
}
