/*
 * Builds a GET request for the controller's path and wraps it in a Transaction typed to Balances,
 * which the caller receives and runs.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Controllers
{
	public class BalancesController : ApiController
	{

	
		public BalancesController(string path) : base(path)
		{
		}
	
		
		public Transaction<Balances> GetBalances()
		{
			var request = RequestBuilder.Get (GetPath());
			var transaction = new Transaction<Balances> (request, DorveRo.Slots.Bootstrap.Instance.StartUp, true);
			
			return transaction;
		}




	}
}
