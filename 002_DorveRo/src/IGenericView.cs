/*
 * Contract for a view that sets up strategies, sequences, utilities and states, and unloads
 * assets.
 */
using System.Collections.Generic;

public interface IGenericView
{
	void AddStrategiesAndSequences();
	void InitGameObjectUtilities();
	void ReceiveStrategyAndSequenceData(List<object> returnList);
	void BuildStates();
	void UnloadAllAssets(bool unloadArtAssets);
}
