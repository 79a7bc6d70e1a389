/// <summary>
/// Lists four celebration effect kinds, implicitly numbered zero to three in declared order.
/// </summary>
public enum AdventureCelebrationType
{
  StandardChipDoober,
  ChipFlyEffect,
  ChipWaterfallBig,
  ChipWaterfallSmall
}
