/*
 * Maps a .NET Type to the JsonContract that describes how to serialize it.
 */
using System;

namespace Newtonsoft.Json.Serialization
{
  public interface IContractResolver
  {
    JsonContract ResolveContract(Type type);
  }
}
