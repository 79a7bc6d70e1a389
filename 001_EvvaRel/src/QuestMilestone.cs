/*
 * Holds one quest milestone's ID, position and prize. The server's prize type string is mapped to
 * an enum, and the enum back to a display name.
 */
using System;

public class QuestMilestone
{
    public enum QuestRewardType
    {
        CHIPS,
        LP
    };

    public QuestMilestone()
        : base()
    {
    }
    
    public QuestMilestone(string milestoneId, string prizeType, int prizeAmount, int index)
        : this()
    {
        MilestoneId = milestoneId;
        PrizeType = GetRewardTypeFromString(prizeType);
        PrizeAmount = prizeAmount;
        MilestoneIndex = index;
    }

    public string MilestoneId { get; protected set; }
    public QuestRewardType PrizeType { get; protected set; }
    public int PrizeAmount { get; protected set; }
    public int MilestoneIndex { get; protected set; }

    public void SetPrizeAmount(int amount)
    {
        PrizeAmount = amount;
    }

    public string GetRewardName() 
    {
	    string retVal = string.Empty;
	    switch (PrizeType) {
		    case QuestRewardType.CHIPS:
		        // Chip prizes show the configured currency name in upper case; loyalty prizes use
		        // a fixed label.
		        retVal = ConfigManager.Config.CURRENCY_NAME.ToUpper();
		        break;
		
		    case QuestRewardType.LP :
		        retVal = "LOYALTY";
		        break;
		
		    default:
		        break;
	    }

        return retVal;
    }

    protected QuestRewardType GetRewardTypeFromString(string type)
    {
        QuestRewardType result;

        // Matching is exact and case-sensitive. "Chips" and "LP" map directly, and anything else,
        // such as "chips" or null, falls back to CHIPS.
        switch (type)
        {
            case "Chips":
                result = QuestRewardType.CHIPS;
                break;

            case "LP":
                result = QuestRewardType.LP;
                break;

            default:
                result = QuestRewardType.CHIPS;
                break;
        }

        return result;
    }
}
