/*
 * Formats whole numbers as short strings with a K or M suffix once they reach caller-given
 * thresholds. Every public overload routes through formatNumberShortHelper, which divides the
 * number down, keeps one truncated tenth, then picks plain, decimal or grouped text.
 */
using UnityEngine;

/// <summary>
/// Use concatention to display large number with KMB
/// </summary>
public class ConcatNumbers
{
    public ConcatNumbers()
    {
    }

    public static string formatNumberShortWithSpace(long num, long minK, long minM, bool punctuation = false)
    {
        return formatNumberShortHelper(num, minK, minM, punctuation, true);
    }

    public static string formatNumberShort(long num, long minK, long minM, bool punctuation = false)
    {
        return formatNumberShortHelper(num, minK, minM, punctuation, false);
    }

    public static string formatNumberShortHelper(long num, long minK, long minM, bool punctuation = false, bool spaceInBetween = false)
    {
        long unitIndex = 0; // 0, 1 -> K, 2-> M
        long remain = 0;
        // minM is checked first, so a number past both thresholds gets M. For example, 2,345,678
        // with minM 1,000,000 gives num 2 and remain 3.
        if (num >= minM)
        {
            unitIndex = 2;
            remain = (num % 1000000) / 100000;
            num = num / 1000000;
        }
        else if (num >= minK)
        {
            unitIndex = 1;
            remain = (num % 1000) / 100;
            num = num / 1000;
        }
        string str = string.Empty;
        // With punctuation, 2,345,678 shows as 2.3M, while 123,456,789 has a quotient over 99 and
        // shows as 123M. Without punctuation the tenth is dropped, giving 2M.
        if (punctuation == false)
            str = num.ToString();
        else if (num <= 99 && remain > 0)
            // show decimal
            str = num.ToString() + "." + remain.ToString();
        else
            str = string.Format("{0:#,###0}", num);

        if (unitIndex == 1)
        {
            if (spaceInBetween)
                str += " K";
            else
                str += "K";
        }
        else if (unitIndex == 2)
        {
            if (spaceInBetween)
                str += " M";
            else
                str += "M";
        }
        return str;
    }

    public static string formatNumberShort(float num, long minK, long minM, bool punctuation = false)
    {
        // The cast truncates toward zero, so 999.9 formats as 999.
        return formatNumberShort((long)num, minK, minM, punctuation);
    }

    public static string formatNumberShort(decimal num, long minK, long minM, bool punctuation = false)
    {
        return formatNumberShort((long)num, minK, minM, punctuation);
    }
}
