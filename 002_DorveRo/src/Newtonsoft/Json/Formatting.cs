/*
 * Chooses between compact JSON output (None) and indented output.
 */
namespace Newtonsoft.Json
{
  public enum Formatting
  {
    None,
    Indented,
  }
}
