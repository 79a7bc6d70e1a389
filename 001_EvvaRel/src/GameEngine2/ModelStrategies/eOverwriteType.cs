/*
 * Three overwrite modes: clear, none, or eEmpty.
 */
namespace GameEngine2.ModelStrategies
{
	public enum eOverwriteType
	{
		eOverwriteClear,
		eOverwriteNone,
		eEmpty
	}
}
