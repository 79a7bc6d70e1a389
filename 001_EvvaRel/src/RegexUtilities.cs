/*
 * Reports whether a string has the shape of an email address, judged by one regular expression
 * matched against the whole string.
 */
using System;
using System.Text.RegularExpressions;

public class RegexUtilities
{   // http://www.regular-expressions.info/email.html
    public static bool IsValidEmail(string strIn)
    {
        if (String.IsNullOrEmpty(strIn))
        {
            return false;
        }
        try
        {
            // http://www.regular-expressions.info/email.html
            return Regex.IsMatch(strIn,
                @"^(?("")(""[^""]+?""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                RegexOptions.IgnoreCase);
        }
        catch (ArgumentException)
        {
            // A pattern the regex engine cannot parse raises ArgumentException, which is reported
            // as not valid instead of being thrown.
            return false;
        }
    }
}
