/*
 * Names three HTTP verbs, with GET as the default zero value.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
