/*
 * Sharing A/B groups, plus two sharing constants: a value minimum and a wait minimum in seconds.
 */
namespace DorveRo.Social
{
	public enum SharingABGroup
	{
		ShareReward = 0,
		ShareFreeSpin = 1,
		ShareBonusGame = 2,
	}

	public static class SocialConfig
	{
		public const int SHARE_VALUE_MINIMUM_X = 6;
		public const float SHARE_WAIT_MINIMUM_SECS = 4f;
	}
}
