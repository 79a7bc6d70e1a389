/*
 * Searches only the direct children of an XML node and returns the first match or null.
 */
using System;
using System.Xml;
using System.Xml.XPath;

public class XmlUtils
{
    public static XmlNode FindChildNode(XmlNode parent, String name)
    {
        for (XmlNode currentNode = parent.FirstChild; currentNode != null; currentNode = currentNode.NextSibling)
        {
            // Compares the full qualified name case-sensitively, so a prefixed name must include
            // its prefix.
            if (currentNode.Name.Equals(name))
            {
                return currentNode;
            }
        }
        return null;
    }

    public static XmlElement FindChildElementByAndroidName(XmlNode parent, String androidName)
    {
        XmlNode currentNode = parent.FirstChild;
        // Matches the name attribute in the namespace that the android prefix is bound to at the
        // parent. Non-element children such as text and comments are skipped.
        String androidUri = parent.GetNamespaceOfPrefix("android");

        while (currentNode != null)
        {
            if (currentNode is XmlElement)
            {
                if (((XmlElement) currentNode).GetAttribute("name", androidUri) == androidName)
                {
                    return currentNode as XmlElement;
                }
            }

            currentNode = currentNode.NextSibling;
        }

        return null;
    }
}
