/// <summary>
/// Layout of a dynamic menu card's art, loaded from the card's bundle ("carddata"); the same
/// fields as a menu card's, with the foreground texture chosen by the card itself.
/// </summary>
public class MenuCardDynamicData : MenuCardData
{
}
