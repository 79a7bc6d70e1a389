/*
 * Position within JSON text; LineNumber and LinePosition apply only when HasLineInfo returns true.
 */
namespace Newtonsoft.Json
{
  public interface IJsonLineInfo
  {
    bool HasLineInfo();

    int LineNumber { get; }

    int LinePosition { get; }
  }
}
