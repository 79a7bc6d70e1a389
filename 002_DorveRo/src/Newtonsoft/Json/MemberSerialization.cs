/*
 * With OptOut, members are serialized unless excluded; with OptIn, only explicitly marked members
 * are serialized.
 */
namespace Newtonsoft.Json
{
  public enum MemberSerialization
  {
    OptOut,
    OptIn,
  }
}
