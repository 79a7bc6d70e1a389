/*
 * Menu card with a title text. Setting the title also sets up a "play last" button from a saved
 * PlayerPrefs entry for blackjack or slots titles, and hides the button when neither applies.
 * HideAllButBackface deactivates the top, bottom, title and locks, leaving the rest of the card
 * shown.
 */
using UnityEngine;

public class HomeCardV2 : MenuCardV2
{

    tk2dTextMesh title;

    protected override void Awake()
    {
        base.Awake();

        // The "Title" child must exist; SetTitle, GetTitle and HandlePlayLastButton rely on this
        // lookup.
        title = gameObject.transform.FindChild("Title").GetComponent<tk2dTextMesh>();
    }

    protected void HandlePlayLastButton()
    {
        Transform playLastTransform = this.transform.Find("PlayLastButton");

        if (playLastTransform == null)
        {
            return;
        }

        ScalingButton playLastButton = playLastTransform.GetComponent<ScalingButton>();
        // Matching is case-insensitive. Blackjack is checked first, so a title containing both
        // words uses the blackjack entry. For "Blackjack Classic" with the entry "Double", the
        // sprite becomes "double".
        string title = GetTitle().ToLower();
        
        if (title.Contains("blackjack") && PlayerPrefs.HasKey("blackjack"))
        {
            string playLastType = PlayerPrefs.GetString("blackjack").ToLower();
            playLastTransform.GetComponent<tk2dSprite>().SetSprite(playLastType);
            return;
        }

        if (title.Contains("slots") && PlayerPrefs.HasKey("slots"))
        {
            string playLastType = PlayerPrefs.GetString("slots").ToLower();
            playLastTransform.GetComponent<tk2dSprite>().SetSprite(playLastType);
            return;
        }

        // Reached only when no title word has a saved entry.
        playLastButton.gameObject.SetActive(false);

    }

    public void SetTitle(string titleText)
    {
        tk2dTextMeshUtils.SetText(title, titleText);
        HandlePlayLastButton();
    }

    public string GetTitle()
    {
        return title.text;
    }

    public virtual void HideAllButBackface()
    {
        GameObject t = GameObjectUtils.GetChildGameObjectByName(gameObject, "Top");
        if (t != null)
        {
            t.SetActive(false);
        }

        t = GameObjectUtils.GetChildGameObjectByName(gameObject, "Bottom");
        if (t != null)
        {
            t.SetActive(false);
        }
        
        if (title != null)
        {
            title.gameObject.SetActive(false);
        }

        if (locks != null)
        {
            locks.gameObject.SetActive(false);
        }

    }
}
