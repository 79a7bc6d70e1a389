/*
 * Holds two readonly values, picks left and chips total, which are fixed at construction.
 */
namespace EvvaRel.Games.Mirage
{
    internal class PickState
    {
        public readonly int picksLeft;
        public readonly int chipsTotal;

        public PickState(int picksLeft, int chipsTotal)
        {
            this.picksLeft = picksLeft;
            this.chipsTotal = chipsTotal;
        }
    }
}
