using System;
using UnityEngine;

public static class StringExtensions
{
    public static string UnescapeXML(this string s)
    {
        if (String.IsNullOrEmpty(s))
            return s;

        string returnString = s;
        returnString = returnString.Replace("&apos;", "'");
        returnString = returnString.Replace("&quot;", "\"");
        returnString = returnString.Replace("&gt;", ">");
        returnString = returnString.Replace("&lt;", "<");
        // &amp; is decoded last so that "&amp;lt;" ends as the text "&lt;" and is not decoded a
        // second time into "<".
        returnString = returnString.Replace("&amp;", "&");
        return returnString;
    }
}
