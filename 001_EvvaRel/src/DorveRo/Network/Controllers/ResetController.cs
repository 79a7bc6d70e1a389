/*
 * Declares a controller bound to a path that defines no requests.
 */
namespace DorveRo.Network.Controllers
{
    public class ResetController : ApiController
    {
        public ResetController(string path) : base(path) { }
    }
}
