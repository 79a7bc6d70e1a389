/*
 * Holds state shared by game managers: the current and previous game ids, the game metadata, the
 * last wager and the last bonus winnings. It also supplies default answers to unlock queries that
 * a subclass overrides. GameManager reads metaData and the last wager to choose win celebrations.
 */
using UnityEngine;
using DorveRo.Network;

public abstract class GameManagerBase : Manager
{
	protected static GameManagerBase instance;
	protected IGameModelsMetaData metaData;
    protected long lastWageredAmount;
    protected long lastBonusGameWinnings;
	public string GameID;

	public string PreviousGameID;

	protected GameManagerBase() { }

	public virtual string GetGameName()
	{
		return GameID;
	}

	// used in case a flow stopped while a game was currently open
	// forcfully open this game by this name
	public virtual string GetPreviousGameID()
	{
		return PreviousGameID;
	}

    public static new GameManagerBase GetInstance() { return Manager.GetInstance<GameManagerBase>(ref instance); }

    public virtual IGameModelsMetaData GetMetaData()
    {
        return metaData;
    }

    public virtual void SetMetaData(IGameModelsMetaData newMetaData)
    {
        metaData = newMetaData;
    }

    /// <summary>
    /// The defaults report nothing unlocked: false for the checks and null for the game name. Only
    /// GetUnlockLevelForGame has to be implemented.
    /// </summary>
    public virtual bool IsAnyUnlockAtLevel(int level)
    {
        return false;
    }

    public virtual bool IsGameUnlockedAtLevel(int level)
    {
        return false;
    }

    public abstract int GetUnlockLevelForGame(string gameName);

    public virtual string GetGameUnlockedAtLevel(int level)
    {
        return null;
    }

    public virtual bool IsStripUnlocked()
    {
        return false;
    }

    public virtual bool IsStripUnlockedAtLevel(int level)
    {
        return false;
    }

    public virtual long GetLastWageredAmount()
    {
        // GameManager divides a win by this value, so it should be set before a celebration level
        // is requested.
        return lastWageredAmount;
    }

    public virtual void SetLastWageredAmount(long lastWageredAmount)
    {
        this.lastWageredAmount = lastWageredAmount;
    }

    public virtual long GetLastBonusGameWinnings()
    {
        return lastBonusGameWinnings;
    }

    public virtual void SetLastBonusGameWinnings(long newLastBonusGameWinnings)
    {
        lastBonusGameWinnings = newLastBonusGameWinnings;
    }
}
