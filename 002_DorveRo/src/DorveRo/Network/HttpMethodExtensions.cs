/*
 * Reports whether an HTTP method is idempotent, and only Put, Get and Delete return true.
 */
namespace DorveRo.Network
{
	public static class HttpMethodExtensions
	{
		public static bool IsIdempotent( this HttpMethod method )
		{
			switch( method )
			{
				case HttpMethod.Put:
				case HttpMethod.Get:
				case HttpMethod.Delete:
					return true;
				default:
					return false;
			}
		}
	}
}
