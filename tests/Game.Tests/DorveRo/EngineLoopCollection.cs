using Xunit;

namespace Game.Tests.DorveRo
{
	/// <summary>
	/// Tests that run the engine stand-in's frames and its shared singletons: they run one at a time
	/// and not beside other tests, since the frame loop and the scene are one per process.
	/// </summary>
	[CollectionDefinition("EngineLoop", DisableParallelization = true)]
	public class EngineLoopCollection
	{
	}
}
