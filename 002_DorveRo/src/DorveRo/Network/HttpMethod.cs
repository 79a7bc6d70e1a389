/*
 * Names the four HTTP verbs a request can use: DELETE, GET, PUT and POST.
 */
namespace DorveRo.Network
{
	public enum HttpMethod
	{
		Delete,
		Get,
		Put,
		Post
	}
}
