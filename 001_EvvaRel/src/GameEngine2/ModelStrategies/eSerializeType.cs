/*
 * Three serialization scopes: all, partial, or eEmpty.
 */
namespace GameEngine2.ModelStrategies
{
	public enum eSerializeType
	{
		eSerializeAll,
		eSerializePartial,
		eEmpty
	}
}
