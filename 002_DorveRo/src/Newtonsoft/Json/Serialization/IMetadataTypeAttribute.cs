/*
 * Internal abstraction over an attribute that names a separate metadata class through
 * MetadataClassType.
 */
using System;

namespace Newtonsoft.Json.Serialization
{
  internal interface IMetadataTypeAttribute
  {
		#region PROPERTIES /////////////////////////////////////////////////////
		Type MetadataClassType { get; }
		#endregion PROPERTIES //////////////////////////////////////////////////
  }
}
