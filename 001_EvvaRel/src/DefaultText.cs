/*
 * Pairs a text string with its color for one label. The copy constructor rebuilds both parts
 * rather than sharing them.
 */
using System;

[Serializable]
public class DefaultText : CustomUIBase
{
    public DefaultText()
    {
        Text = new CustomUIText();
        TextColor = new CustomUIColor();
    }
    
    public DefaultText(DefaultText text)
    {
        Text = new CustomUIText(text.Text);
        TextColor = new CustomUIColor(text.TextColor);
    }

    public CustomUIText Text;
    
    public CustomUIColor TextColor;
    
}
