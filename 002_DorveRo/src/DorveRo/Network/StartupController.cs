/*
 * Builds a GET for startup info at the base path, typed as the StartupInfoBase subtype the caller
 * names.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network
{
    public class StartupController : ApiController
    {
        public StartupController(string path) : base(path)
        {
        }

        /// <summary>
        /// TStartupInfo must have a parameterless constructor, per the new() constraint.
        /// </summary>
        public Transaction<TStartupInfo> GetStartupInfo<TStartupInfo>(PlatformType platformType)
            where TStartupInfo : StartupInfoBase, new()
        {
            var request = RequestBuilder.Get(GetPath());
            return new Transaction<TStartupInfo>(request, null, true);
        }
    }
}
