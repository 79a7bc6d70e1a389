/*
 * Sends a POST to the controller's base path (GetPath with no segments) and returns an untyped
 * Transaction.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Controllers
{
    public class LogoutController : ApiController
    {

        public LogoutController(string path) : base(path) { }

        public Transaction Logout()
        {
            var builder = RequestBuilder.Post(GetPath());
            return new Transaction(builder);
        }
    }
}
