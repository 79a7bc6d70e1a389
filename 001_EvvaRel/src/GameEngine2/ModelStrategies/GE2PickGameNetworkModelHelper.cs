namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Builds the bodies of a pick game's requests from the pick state staged in the writable
	/// model. Each game writes its own pick request body; the game complete request has no body
	/// unless a game gives one.
	/// </summary>
	public abstract class GE2PickGameNetworkModelHelper : IGE2PickGameNetworkModelHelper
	{
		protected IGE2PickGameHelperWritableModel WritableModelHelper { get; set; }

		public virtual void Init()
		{
			WritableModelHelper = new GE2PickGameHelperWritableModel();
		}

		public abstract object CreatePickRequest();

		public virtual object CreateGameCompleteRequest()
		{
			return null;
		}
	}
}
