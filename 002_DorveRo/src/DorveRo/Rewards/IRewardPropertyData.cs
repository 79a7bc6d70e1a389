/*
 * Image URLs for one reward property, identified by Id.
 */
namespace DorveRo.Rewards
{
	public interface IRewardPropertyData
	{
		int Id { get; }
		string PropertyImageUrl { get; }
		string LogoImageUrl { get; }
	}
}
