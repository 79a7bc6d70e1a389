/*
 * HTTP fetch contract: GET with headers and POST with parameters, both returning untyped objects,
 * plus getResponse.
 */
using System.Collections.Generic;

namespace Uniject
{
    public interface IURLFetcher
    {
        object doGet(string url, Dictionary<string, string> headers);
        object doPost(string url, Dictionary<string, string> parameters);
        IHTTPRequest getResponse();
    }
}
