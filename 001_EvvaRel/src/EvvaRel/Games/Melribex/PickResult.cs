/*
 * Holds one pick outcome, copied from a state entry by the pick view.
 */
namespace EvvaRel.Games.Melribex
{
  internal class PickResult
  {
    public int numChips;
    public bool isBust;
    public bool isSimpleCollect;
    public bool isSuperCollect;
    public int pastIndex = -1;
  }
}
