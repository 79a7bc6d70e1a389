using UnityEngine;

/// <summary>
/// A card that a menu shows among its own entries to advertise something (MenuCardAdvertising
/// injects them). Init puts the texts, their colours and the snipe of CardConfig on the card.
/// </summary>
public class MenuAdvertisingCard : MonoBehaviour
{
	public MenuAdvertisingCardConfig CardConfig { get; set; }

	public void Init()
	{
		if (CardConfig == null)
		{
			return;
		}
		SetText("MainText", CardConfig.mainText, CardConfig.mainTextColor);
		SetText("SecondaryText", CardConfig.secondaryText, CardConfig.secondaryTextColor);

		Transform snipe = transform.Find("Snipe");
		if (snipe != null)
		{
			snipe.gameObject.SetActive(CardConfig.useSnipe);
			if (CardConfig.useSnipe)
			{
				SetText("Snipe/Text", CardConfig.snipeMessage, Color.white);
			}
		}
	}

	private void SetText(string path, string text, Color color)
	{
		Transform child = transform.Find(path);
		tk2dTextMesh textMesh = child != null ? child.GetComponent<tk2dTextMesh>() : null;
		if (textMesh != null && text != null)
		{
			tk2dTextMeshUtils.SetText(textMesh, text);
			textMesh.color = color;
		}
	}
}
