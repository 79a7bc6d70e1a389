/*
 * Data model for a coupon redemption result: the updated balances, four tracking strings and a
 * tracking type.
 */
namespace DorveRo.Network.Models
{
  public class CouponRedemption
  {
    public Balances Balance { get; set; }
    public string KontagentST1 { get; set; }
    public string KontagentST2 { get; set; }
    public string KontagentST3 { get; set; }
    public string KontagentTrackingCode { get; set; }
    public string KontagentType { get; set; }
  }
}
