/*
 * Chooses what serialization does when an object refers back to itself: raise an error, skip it,
 * or serialize it anyway.
 */
namespace Newtonsoft.Json
{
  public enum ReferenceLoopHandling
  {
    Error,
    Ignore,
    Serialize,
  }
}
