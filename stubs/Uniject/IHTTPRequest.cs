// Stands in for the Uniject library's HTTP response handle; the parts only pass it along.
namespace Uniject
{
	public interface IHTTPRequest
	{
	}
}
