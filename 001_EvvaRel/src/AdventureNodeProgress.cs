/*
 * Holds one node's progress copied from network data. The first constructor reads a whole node
 * state, and an omitted index defaults to 0. The second keeps an existing node's id, index, goal
 * type and minimum wager, and takes completion, accrued and target values from a progress update,
 * building a new instance rather than changing the old one.
 */
using DorveRo.Network.Models;

/// <summary>
/// Temporary structKeeper for card node data
/// </summary>
public class AdventureNodeProgress
{
	public AdventureNodeProgress(AdventureNodeStateDTO state, int? index = null) 
	{
		NodeId = state.Id;
		NodeIndex = index.HasValue ? index.Value : 0;
		Complete = state.NodeProgress.Complete;
		GoalType = state.GoalType;
		MinimumWager = state.MinimumPaylineWager;
		GoalTarget = state.NodeProgress.GoalTarget;
		GoalAccrued = state.NodeProgress.GoalAccrued;
	}

	public AdventureNodeProgress(AdventureNodeProgress node, AdventureNodeProgressDTO progress)
	{
		NodeId = node.NodeId;
		NodeIndex = node.NodeIndex;
		GoalType = node.GoalType;
		MinimumWager = node.MinimumWager;

		Complete = progress.Complete;
		GoalAccrued = progress.GoalAccrued;
		GoalTarget = progress.GoalTarget;
	}

	public string NodeId { get; protected set; }
	public int NodeIndex { get; protected set; }

	// State
	public bool Complete { get; protected set; }

	// Csv Preferences
	public string GoalType { get; protected set; }
	public int MinimumWager { get; protected set; }

	// Progress values
	public long GoalTarget { get; protected set; }
	public long GoalAccrued { get; protected set; }
}
