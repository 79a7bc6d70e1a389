using GameEngine2;
using GameEngine2.ModelStrategies;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests.GameEngine2
{
	public class ComponentModelTests
	{
		private static GE2ComponentModel NewSpinModel()
		{
			GE2GameManager.GetInstance().ReflectionHandler = new GE2ReflectionHandler();
			var model = new GE2ComponentModel();
			model.addModel("NudgeModelStrategy", "Spin");
			model.addModel("SymbolLocksModelStrategy", "Spin");
			return model;
		}

		private static void Read(GE2ComponentModel model, string json)
		{
			model.BeginDeserialize(JObject.Parse(json), new JsonSerializer());
		}

		// A spin response is read into the model strategies registered for its path.
		[Fact]
		public void SpinResponseIsReadIntoItsModelStrategies()
		{
			GE2ComponentModel model = NewSpinModel();

			Read(model, "{\"Spin\":{\"PossibleNudge\":[[1,2]],\"PossibleSymbolLocks\":[[0,3]]}}");

			Assert.Equal(new[] { new[] { 1, 2 } }, model.getModel<NudgeModelStrategy>().PossibleNudge);
			Assert.Equal(new[] { new[] { 0, 3 } }, model.getModel<SymbolLocksModelStrategy>().PossibleSymbolLocks);
		}

		// A response without a model's data clears a model that overwrites (Nudge) and leaves one
		// that does not (SymbolLocks).
		[Fact]
		public void ResponseWithoutDataClearsOnlyOverwritingModels()
		{
			GE2ComponentModel model = NewSpinModel();
			Read(model, "{\"Spin\":{\"PossibleNudge\":[[1,2]],\"PossibleSymbolLocks\":[[0,3]]}}");

			Read(model, "{\"Spin\":{}}");

			Assert.Null(model.getModel<NudgeModelStrategy>());
			Assert.Equal(new[] { new[] { 0, 3 } }, model.getModel<SymbolLocksModelStrategy>().PossibleSymbolLocks);
		}
	}
}
