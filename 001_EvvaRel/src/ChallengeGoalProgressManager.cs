using System.Collections.Generic;
using DorveRo.Network;

/// <summary>
/// Remembers which challenge goals the server has just reported complete, so the goal's
/// check animation plays once when the challenge view next shows it.
/// </summary>
public class ChallengeGoalProgressManager : Manager
{
	private static ChallengeGoalProgressManager instance;

	private readonly HashSet<string> justCompleted = new HashSet<string>();

	public static ChallengeGoalProgressManager GetInstance()
	{
		return GetInstance<ChallengeGoalProgressManager>(ref instance);
	}

	public void SetJustCompleted(int challengeId, string actionId, bool value)
	{
		if (value)
		{
			justCompleted.Add(challengeId + "/" + actionId);
		}
		else
		{
			justCompleted.Remove(challengeId + "/" + actionId);
		}
	}

	public bool GetJustCompleted(int challengeId, string actionId)
	{
		return justCompleted.Contains(challengeId + "/" + actionId);
	}
}
