/*
 * Read-only summary of a reward offered for purchase: ids for the reward, its type and its
 * property, display names, a decimal Value, a featured flag, a short name and a thumbnail URL.
 */
namespace DorveRo.Rewards
{
	using UnityEngine;

	public interface IAvailableReward
	{
		#region PROPERTIES /////////////////////////////////////////////////////
		int Id { get; }
		int TypeId { get; }
		int PropertyId { get; }
		
		string Name { get; }
		string PartnerName { get; }
		string PropertyName { get; }

		decimal Value { get; }
		bool Featured { get; }

		string NameShort { get; }
		string ImageThumbUrl { get; }
		#endregion PROPERTIES //////////////////////////////////////////////////
		
		#region METHODS ////////////////////////////////////////////////////////
		bool IsJalteRiaReward();
		#endregion METHODS /////////////////////////////////////////////////////
	}
}
