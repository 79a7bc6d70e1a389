/*
 * Holds one string constant naming the network log-out event.
 */
namespace DorveRo.MyVegas.Mobile.Meta.Events
{
	public class NetworkEvents
	{
		public const string serverLogOutAfterFB		= "ServerLogOutAfterFB";
	}
}
