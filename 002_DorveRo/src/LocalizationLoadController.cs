/*
 * Parses a language XML byte array and stores the trimmed, unescaped text of each entry element,
 * keyed by its name attribute, in the Sheet1 table of Language.currentEntrySheets.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml;

public class LocalizationLoadController
{
    const string MainSheetTitle = "Sheet1";
    const string PromoSheetTitle = "Dynamic_Sheet";

    public static string ConfigName { get { return Language.CurrentLanguage() + "_" + PromoSheetTitle; } }

    public static void LoadXml(byte[] languageXmlBytes)
    {
        MemoryStream stream = new MemoryStream(languageXmlBytes);
        var reader = XmlReader.Create(stream);

        reader.Read();
        while (!reader.EOF)
        {
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "entry")
            {
                string name = reader.GetAttribute("name");
                if (name != null)
                {
                    // ReadElementContentAsString already moves the reader past the element, so the
                    // continue skips the extra Read that would otherwise step over the next node.
                    string value = reader.ReadElementContentAsString();
                    if (value != null)
                    {
                        Language.currentEntrySheets[MainSheetTitle][name] = value.Trim().UnescapeXML();
                    }
                    continue;
                }
            }
            reader.Read();
        }
    }
}
