using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Base of every view strategy: a component that StrategyController adds to a GameObject of
	/// the stage by reflection, fills from the stage config (tags, metadata, linked strategies),
	/// and whose public methods the sequences call by name.
	/// </summary>
	public abstract class AViewStrategy : MonoBehaviour
	{
	}
}
