/*
 * Holds a promotion's group and id, with an optional duration and end time.
 */
using System;

namespace DorveRo.Network.Models
{
  public class Promo
  {
    public string Group {get;set;}
    public string Id {get;set;}
    public TimeSpan? Duration {get; set;}
    public DateTime? Until {get; set;}
  }
}
