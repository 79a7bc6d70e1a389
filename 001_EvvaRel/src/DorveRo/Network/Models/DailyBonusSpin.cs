/*
 * Data model for a daily bonus wheel spin. It holds common response data, the wheel, its result,
 * whether that result comes from an earlier spin, and the time of the next spin.
 */
namespace DorveRo.Network.Models
{
  public class DailyBonusSpin
  {
    public Common Common { get; set; }
    public Wheel BonusWheel { get; set; }
    public Result BonusWheelResult { get; set; }
    public bool IsPreviousResult { get; set; }
    public System.DateTime NextDailyBonusWheelAt { get; set; }

    /// <summary>
    /// Breaks the spin payout into the wedge value, the consecutive-day streak and its multiplier,
    /// level and VIP bonus details, and the total, along with the VIP points awarded.
    /// </summary>
    public class Result
    {
      public WedgeType SpinResultType { get; set; }
      public decimal SpinResultValue { get; set; }
      public int DaysInARow { get; set; }
      public decimal DaysInARowMultiplier { get; set; }
      public decimal DaysInARowValue { get; set; }
      public int PlayerLevel { get; set; }
      public int VIPBonusLevel { get; set; }
      public decimal TotalBonus { get; set; }
      public VIPBonusInfo LevelBonusInfo { get; set; }
      public VIPBonusInfo VipBonusInfo { get; set; }
      public int VipTierAtTimeOfSpin { get; set; }
      public int VipPointsAwardedBase { get; set; }
      public int VipPointsAwardedTotal { get; set; }
      public VIPEvent VIPEvent { get; set; }
    }
  }
}
