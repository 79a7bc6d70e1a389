/*
 * Creates the GET request for startup information on the controller's base path and wraps it in a
 * Transaction typed as StartUpInfo.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Controllers
{
    public class StartupController : ApiController
    {
        public StartupController(string path) : base(path)
        {
        }

        public Transaction<StartUpInfo> GetStartupInfo(string clientVersion, PlatformType platformType)
        {
            RequestBuilder request = RequestBuilder.Get(GetPath());

            return new Transaction<StartUpInfo>(request, null);
        }
    }
}
