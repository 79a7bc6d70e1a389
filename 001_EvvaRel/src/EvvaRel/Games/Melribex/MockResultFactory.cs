/*
 * Builds fixed PickResult values for three pick outcomes: a simple collect worth 100 chips, a
 * bust, and a super collect that sets only its flag, leaving other fields at their defaults.
 */
namespace EvvaRel.Games.Melribex
{
    internal static class MockResultFactory
    {
        public static PickResult createSimpleCollectResult()
        {
            return new PickResult()
            {
                numChips = 100,
                isSimpleCollect = true
            };
        }

        public static PickResult createBustResult()
        {
            return new PickResult()
            {
                isBust = true
            };
        }

        public static PickResult createSuperCollectResult()
        {
            return new PickResult()
            {
                isSuperCollect = true
            };
        }
    }
}
