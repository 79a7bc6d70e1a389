/*
 * Offers initialization and builds pick and game-complete requests as untyped objects.
 */
namespace GameEngine2.ModelStrategies
{
	public interface IGE2PickGameNetworkModelHelper
	{
		void Init();
		object CreatePickRequest();
		object CreateGameCompleteRequest();
	}
}
