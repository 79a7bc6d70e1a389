// Stands in for the Uniject library's platform utility handle; the parts only pass it along.
namespace Uniject
{
	public interface IUtil
	{
	}
}
