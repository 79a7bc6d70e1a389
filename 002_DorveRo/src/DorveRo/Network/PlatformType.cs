/*
 * Lists the client platforms the code can tell apart; Unknown is first, so it is the enum's
 * default value 0.
 */
namespace DorveRo.Network
{
	public enum PlatformType
	{
		Unknown,
		Android,
		Ios,
		Unity,
		WindowsPhone,
		WebGL,
		WebPlayer,
		FacebookDesktop,
		KakaoStory,
		Facebook
	}
}
