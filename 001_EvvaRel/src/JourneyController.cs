/*
 * Exposes the journey queries and settings as a MonoBehaviour by forwarding each call to a
 * JourneyManager. SetupJourneyController must run before any other method, because every other
 * call reads the stored manager. The members are virtual, so a subclass can change a single answer
 * while the rest still forward.
 */
using UnityEngine;

using System.Diagnostics;
using System;
using DorveRo.Network;
using DorveRo.Network.Models.Challenges;

/// <summary>
/// Journey controller.
/// </summary>
public class JourneyController : MonoBehaviour {
	protected JourneyManager journeyManager;
	
	public virtual void SetupJourneyController(JourneyManager man)
	{
		journeyManager = man;
	}
	
	public virtual void setCurrentJourney(string currentJourney)
	{
		journeyManager.setCurrentJourney(currentJourney);
	}
	public virtual string getCurrentJourney()
	{
		return journeyManager.getCurrentJourney();
	}
	public virtual void setCurrentJourneyData(StripData currentJourney)
	{
		journeyManager.setCurrentJourneyData(currentJourney);
	}
	public virtual StripData getCurrentJourneyData()
	{
		return journeyManager.getCurrentJourneyData();
	}
	public virtual string getCurrentServerJourney()
	{
		return journeyManager.getCurrentServerJourney();
	}

	public virtual void setActiveJourney(string activeJourney)
	{
		journeyManager.setActiveJourney(activeJourney);
	}
	public virtual string getActiveJourney()
	{
		return journeyManager.getActiveJourney();
	}
	
	public virtual int getActiveJourneyId()
	{
		return journeyManager.getActiveJourneyId();
	}
	
	/// <summary>
	/// Returns the part after the first slash of the current journey path: "_journeys/alpha" gives
	/// "alpha", "alpha" gives "alpha", "a/b/c" gives "b", and no current journey gives an empty
	/// string.
	/// </summary>
	public virtual string getCurrentJourneyName()
	{
		string name = journeyManager.getCurrentJourney();
        if (name != null)
        {
            string[] split = name.Split('/');
            if (split.Length > 1)
            {
                name = split[1];
            }
            else
            {
                return split[0];
            }
            return name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Gives the same answer as isJourneyAvailable: the matching entry's Unlocked flag, or false
    /// when the journey is unlisted or no data is loaded.
    /// </summary>
    public virtual bool isJourneyUnlocked(string JourneyName)
	{
		if(journeyManager.getIsJourneyAvailable(JourneyName))
		{
			return true;
		}

		
		return false;
	}

    /// <summary>
    /// Both isFeatureUnlocked and isActive report whether journey data exists, the server enables
    /// journeys and no client-side disable has been set.
    /// </summary>
    public virtual bool isFeatureUnlocked()
    {
        return journeyManager.isJourneysActive();
    }

    public virtual bool isActive()
    {
		return journeyManager.isJourneysActive();
	}
	
    /// <summary>
    /// Logs an error and sets the manager's client-side disable, after which isActive and
    /// isFeatureUnlocked return false.
    /// </summary>
    public virtual void disableJourneys()
    {
        Trace.TraceError("Something on the Client has gone very wrong. Client side disable for journeys has been set.");
        journeyManager.setJourneysActive(false);
		return ;
	}
	
	public virtual int[] getChallengeCompletePercent(string journey)
	{
		return journeyManager.getChallengeCompletePercent(journey);
	}
	public virtual int[] getChallengeCompleteValues(string journey)
	{
		return journeyManager.getChallengeCompleteValues(journey);
	}
	public virtual TimeSpan getTimeRemainingInJourney(string journey)
	{
		return journeyManager.getTimeRemainingInJourney(journey);
	}
	public virtual bool isJourneyAvailable(string journey)
	{
		return journeyManager.getIsJourneyAvailable(journey);
	}
	
	public virtual void setJourneyActive(string JourneyName, int ChallengeId = 0)
	{
		if(journeyManager.getCurrentJourney() == JourneyName)
		{
			return ;
		}
		else
		{
			return ;
		}
	}

	/// <summary>
	/// Returns the manager's level, or -1 for an unlisted journey and -2 before data is loaded.
	/// </summary>
	public virtual int getUnlockLevel(string journey)
	{
		return journeyManager.getUnlockLevel(journey);
	}

	public virtual string getJourneyUnlockedAtLevel(int level)
	{
		return journeyManager.getJourneyUnlockedAtLevel(level);
	}

	public virtual bool isJourneyUnlockedAtLevel(int level)
	{
		return journeyManager.isJourneyUnlockedAtLevel(level);
	}

	public virtual int getJourneyFeatureUnlockLevel()
	{
		return journeyManager.getJourneyFeatureUnlockLevel();
	}
}
