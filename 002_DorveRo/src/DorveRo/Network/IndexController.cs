/*
 * Builds the GET for the index resource at the base path, typed as Index.
 */
using System.Collections.Generic;
using DorveRo.Network.Models;

namespace DorveRo.Network
{
    public class IndexController : ApiController
    {
        public IndexController(string path) : base(path)
        {
        }

        public Transaction<Index> GetIndex(DeviceProfile deviceProfile)
        {
            // Starts with an empty header map, and the Transaction gets false as its third
            // argument.
            var headers = new Dictionary<string, string>();
            var request = RequestBuilder.Get(GetPath(), headers);
            return new Transaction<Index>(request, null, false);
        }
    }
}
