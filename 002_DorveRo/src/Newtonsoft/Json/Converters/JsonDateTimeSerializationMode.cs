/*
 * Selects the DateTime kind handling to apply: local, UTC, unspecified, or the value's own kind.
 */
namespace Newtonsoft.Json.Converters
{
 public enum JsonDateTimeSerializationMode
 {
  Local,
  Utc,
  Unspecified,
  RoundtripKind,
 }
}
