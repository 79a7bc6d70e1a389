/*
 * Describes a label that can be shown or hidden and placed, together with its string and color.
 * CustomUIObjectController sets up TextColor before the other three parts.
 */
using System;

[Serializable]
public class OptionalText : CustomUIBase
{
    public OptionalText()
    {
        Visibility = new CustomUI();
        Position = new CustomUIPosition();
        Text = new CustomUIText();
        TextColor = new CustomUIColor();
    }
    
    /// <summary>
    /// Each of the four parts is rebuilt through its own copy constructor.
    /// </summary>
    public OptionalText(OptionalText text)
    {
        Visibility = new CustomUI(text.Visibility);
        Position = new CustomUIPosition(text.Position);
        Text = new CustomUIText(text.Text);
        TextColor = new CustomUIColor(text.TextColor);
    }

    public CustomUI Visibility;
    
    public CustomUIPosition Position;
    
    public CustomUIText Text;
    
    public CustomUIColor TextColor;
    
}
