/*
 * Default means not required, AllowNull means present but possibly null, and Always means present
 * and non-null.
 */
namespace Newtonsoft.Json
{
  public enum Required
  {
    Default,
    AllowNull,
    Always,
  }
}
