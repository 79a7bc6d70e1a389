/*
 * Flags: None is zero, and All is Objects | Arrays, that is 1 | 2 = 3.
 */
using System;

namespace Newtonsoft.Json
{
  [Flags]
  public enum PreserveReferencesHandling
  {
    None = 0,
    Objects = 1,
    Arrays = 2,
    All = 3,
  }
}
