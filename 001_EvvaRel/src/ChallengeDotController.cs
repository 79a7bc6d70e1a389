/*
 * Sets the look of one challenge dot: a lock icon, or a star sprite picked from a count of 0 to 3.
 * A masked dot gets reduced alpha and a disabled button. SetLocked and SetStarCount switch the
 * stars and lock child objects and the BaseButton on this GameObject. Start applies the mask only
 * once, so a shouldMask value set after Start changes the field but not the colour.
 */
using UnityEngine;

public class ChallengeDotController : MonoBehaviour
{
    public tk2dSprite stars = null;
    public tk2dSprite lockIcon = null;

    // This is just an aesthetic flag used so l trader's dot looks 'locked' and 'greyed out', but still shows greyed out star count
    public bool shouldMask = false;
    public bool isLocked = true;

    // Use this for initialization
    void Start()
    {
        tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();

        if (shouldMask)
        {
            // The colour channels match the unmasked branch and only alpha drops from 255 to 120,
            // so only opacity differs.
            sprite.color = new Color(Util.col(255), Util.col(255), Util.col(255), Util.col(120));
            gameObject.GetComponent<BaseButton>().SetButtonEnabled(false);
        }
        else
        {
            sprite.color = new Color(Util.col(255), Util.col(255), Util.col(255), Util.col(255));
        }
    }

    /// <summary>
    /// This only stores the flag, and Start is the only shown code that turns it into colour and
    /// button state.
    /// </summary>
    public void SetMasked(bool shouldMask)
    {
        this.shouldMask = shouldMask;
    }

    /// <summary>
    /// Shows the lock icon, hides the stars and clears the mask flag. A faded colour already
    /// applied by Start stays.
    /// </summary>
    public void SetLocked()
    {
        gameObject.SetActive(true);
        this.isLocked = true;
        this.SetMasked(false);
        this.stars.gameObject.SetActive(false);
        this.lockIcon.gameObject.SetActive(true);
        gameObject.GetComponent<BaseButton>().SetButtonEnabled(false);
    }

    /// <summary>
    /// Counts outside 0 to 3 match no case and keep the previous star sprite, but the button and
    /// star object are still enabled.
    /// </summary>
    public void SetStarCount(int starCount)
    {
        this.isLocked = false;
        this.SetMasked(false);

        gameObject.GetComponent<BaseButton>().SetButtonEnabled(true);
        this.stars.gameObject.SetActive(true);
        this.lockIcon.gameObject.SetActive(false);

        switch (starCount)
        {
            case 0:
                this.stars.spriteId = this.stars.GetSpriteIdByName("Star_empty"); 
                break;
            case 1:
                this.stars.spriteId = this.stars.GetSpriteIdByName("Star_bronze");
                break;
            case 2:
                this.stars.spriteId = this.stars.GetSpriteIdByName("Star_silver");
                break;
            case 3:
                this.stars.spriteId = this.stars.GetSpriteIdByName("Star_gold");
                break;
        }
    }
}
