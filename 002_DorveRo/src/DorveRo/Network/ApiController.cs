/*
 * Base for the API controllers, building relative request URIs under a fixed base path.
 */
using System;
using System.Linq;

namespace DorveRo.Network
{
    public abstract class ApiController
    {
        readonly string BasePath;

        protected ApiController(string basePath)
        {
            BasePath = basePath;
        }

        protected Uri GetPath(params object[] pathComponents)
        {
            // Example: base "vip" plus "config" joins to "vip/config"; with no parts, only the
            // base remains.
            var path = string.Join("/", Enumerable.Repeat<object>(BasePath, 1).Concat(pathComponents).Select(obj => obj.ToString()).ToArray());
            return new Uri(path, UriKind.Relative);
        }
    }
}
