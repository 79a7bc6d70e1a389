/*
 * Parameterless factory delegate that produces a T.
 */
namespace Newtonsoft.Json.Utilities
{
  internal delegate T Creator<T>();
}
