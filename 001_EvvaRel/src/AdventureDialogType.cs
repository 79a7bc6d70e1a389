/// <summary>
/// Lists three dialog kinds, implicitly numbered zero to two in declared order.
/// </summary>
public enum AdventureDialogType
{
  INTRO,
  NODE_COMPLETE,
  OUTRO
}
