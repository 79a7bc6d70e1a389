/*
 * Chooses whether deserialization may also use a non-public default constructor.
 */
namespace Newtonsoft.Json
{
  public enum ConstructorHandling
  {
    Default,
    AllowNonPublicDefaultConstructor,
  }
}
