/*
 * Carries the string that CustomUITextController writes into a tk2dTextMesh; copies share the
 * string.
 */
using System;

[Serializable]
public class CustomUIText : CustomUIBase
{
    public String Text = String.Empty;
    
    public CustomUIText()
    {
        Text = string.Empty;
    }
    
    public CustomUIText(CustomUIText text)
    {
        Text = text.Text;
    }
}
