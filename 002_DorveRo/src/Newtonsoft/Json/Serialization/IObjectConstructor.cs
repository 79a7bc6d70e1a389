/*
 * Delegate that builds an object from a params array of constructor arguments.
 */
namespace Newtonsoft.Json.Serialization
{
  public delegate object ObjectConstructor<T>(params object[] args);
}
