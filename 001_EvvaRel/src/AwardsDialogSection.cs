/*
 * Shows a challenge's chip and loyalty awards under a title picked by star tier, with up to four
 * buttons whose presses go to Action callbacks the caller assigns. A caller sets the title,
 * awards, completion state and button texts, then hides or moves buttons to suit a view. The
 * height returned by GetSectionHeight starts at 390 and drops when RemoveButtons runs, so it
 * should be read after setup. Both particle effects are hidden in Awake and only appear once
 * turnFxOn is called.
 */
using UnityEngine;
using System;

public class AwardsDialogSection : StripChallengeDialogSection {

    public tk2dTextMesh completeText;
    public tk2dTextMesh titleText;

    public ScalingButton actionButton;
    public ScalingButton closeButton;
    public ScalingButton okButton;
    public tk2dTextMesh actionText;
    public ScalingButton skipButton;

    public GameObject divider;
    public tk2dSlicedSprite backgroundFrame;

    public tk2dSprite loyaltyIcon;
    public tk2dSprite chipsIcon;

    public Action actionButtonCallback;
    public Action closeButtonCallback;
    public Action skipButtonCallback;
    public Action okButtonCallback;

    public tk2dTextMesh chipAwardText;
    public tk2dTextMesh loyaltyAwardText;

    public GameObject loyaltyFX;
    public GameObject chipFX;

    /// <summary>
    /// Returned by GetSectionHeight; each RemoveButtons call takes 150 off, so one call leaves 240
    /// and two leave 90.
    /// </summary>
    float sectionHeight = 390.0f;

    public void Awake() {
        loyaltyFX.SetActive(false);
        chipFX.SetActive(false);
    }

    public override float GetSectionHeight() {
        return sectionHeight;
    }

    public Vector3 getLoyaltyLocation() {
        return loyaltyIcon.transform.position;
    }

    public Vector3 getChipsLocation() {
        return chipsIcon.transform.position;
    }

    /// <summary>
    /// The effect objects are activated first, then given an UnpausableEffect component that is
    /// applied to their children, and only then are their particle systems played.
    /// </summary>
    public void turnFxOn() {
        loyaltyFX.SetActive(true);
        chipFX.SetActive(true);

        loyaltyFX.AddComponent<UnpausableEffect>().AppendToChildren();
        chipFX.AddComponent<UnpausableEffect>().AppendToChildren();

        loyaltyFX.GetComponent<ParticleSystem>().Play();
        chipFX.GetComponent<ParticleSystem>().Play();
    }
    
    /// <summary>
    /// Star index 0, 1 and 2 give the bronze, silver and gold titles; any other value, such as 3 or
    /// -1, leaves the title empty.
    /// </summary>
    public void SetTitleText(int starWorkingTowards) {
        switch (starWorkingTowards) {
            case 0:
                tk2dTextMeshUtils.SetText(titleText, Language.Get("DIALOG_CHALLENGE_BRONZE_AWARDS"));
                break;
            case 1:
                tk2dTextMeshUtils.SetText(titleText, Language.Get("DIALOG_CHALLENGE_SILVER_AWARDS"));
                break;
            case 2:
                tk2dTextMeshUtils.SetText(titleText, Language.Get("DIALOG_CHALLENGE_GOLD_AWARDS"));
                break;
            default:
                tk2dTextMeshUtils.SetText(titleText, string.Empty);
                break;
        }
    }

    /// <summary>
    /// Passing true also hides both award icons through RemoveAwards; passing false hides only the
    /// complete text and leaves the icons as they are.
    /// </summary>
    public void SetChallengeComplete(bool isComplete) {
        completeText.gameObject.SetActive(isComplete);
        if (isComplete) {
            RemoveAwards();
        }
    }

    /// <summary>
    /// The chip text is always set. A loyalty award of zero hides the GoldChip child and moves
    /// PurpleChip to x 150, keeping its y and z, and the loyalty text is left unchanged.
    /// </summary>
    public void SetAwards(long chipAward, long loyaltyAward) {
        tk2dTextMeshUtils.SetText(chipAwardText, Language.FormatNumberWithSperators(chipAward));

        if (loyaltyAward == 0.0f) {
            transform.FindChild("Background/GoldChip").gameObject.SetActive(false);
            transform.FindChild("Background/PurpleChip").transform.localPosition = new Vector3(150.0f, transform.FindChild("Background/PurpleChip").transform.localPosition.y, transform.FindChild("Background/PurpleChip").transform.localPosition.z);
        } else {
            tk2dTextMeshUtils.SetText(loyaltyAwardText, Language.FormatNumberWithSperators(loyaltyAward));
        }
    }

    /// <summary>
    /// Runs only when actionText is assigned. With a ButtonSizer present, the width is the
    /// estimated text width plus 100 and is never below 320, with height fixed at 105: text 180
    /// wide gives 280, raised to 320, and text 300 wide gives 400.
    /// </summary>
    public void SetActionButtonText(string text) {
        if (actionText) {
            tk2dTextMeshUtils.SetText(actionText, text);

            ButtonSizer buttonSizer = actionButton.gameObject.GetComponent<ButtonSizer>();

            if (buttonSizer != null) {
                Vector2 size = actionText.GetEstimatedMeshBoundsForString(text).size;
                buttonSizer.SetButtonSize(Mathf.Clamp(size.x + 100.0f, 320.0f, float.PositiveInfinity), 105.0f);
            }
        }
    }

    /// <summary>
    /// The label is the tk2dTextMesh on the skip button's child named "Text", not actionText.
    /// </summary>
    public void SetSkipButtonText(string text) {
        tk2dTextMeshUtils.SetText(skipButton.transform.FindChild("Text").GetComponent<tk2dTextMesh>(), text);
    }

    public void RemoveAwards() {
        loyaltyIcon.gameObject.SetActive(false);
        chipsIcon.gameObject.SetActive(false);
    }

    public void RemoveActionButton() {
        actionButton.gameObject.SetActive(false);
    }

    public void RemoveCloseButton() {
        closeButton.gameObject.SetActive(false);
    }

    public void RemoveSkipButton() {
        skipButton.gameObject.SetActive(false);
    }

    public void RemoveOkButton() {
        okButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Centering sets only x to 0 and keeps the button's own y and z.
    /// </summary>
    public void CenterActionButton() {
        actionButton.transform.localPosition = new Vector3(0.0f, actionButton.transform.localPosition.y, actionButton.transform.localPosition.z);
    }

    /// <summary>
    /// Takes y and z from actionButton's position, not okButton's.
    /// </summary>
    public void CenterOkButton() {
        okButton.transform.localPosition = new Vector3(0.0f, actionButton.transform.localPosition.y, actionButton.transform.localPosition.z);
    }

    public void CenterSkipButton() {
        skipButton.transform.localPosition = new Vector3(0.0f, skipButton.transform.localPosition.y, skipButton.transform.localPosition.z);
    }

    public void CenterCloseButton() {
        closeButton.transform.localPosition = new Vector3(0.0f, closeButton.transform.localPosition.y, closeButton.transform.localPosition.z);
    }

    public void RemoveTitle() {
        titleText.gameObject.SetActive(false);
    }

    /// <summary>
    /// The reported height drops by 150 while the background frame shrinks by only 75, and all four
    /// buttons and the divider are hidden.
    /// </summary>
    public void RemoveButtons() {
        sectionHeight -= 150.0f;
        backgroundFrame.dimensions = new Vector2(backgroundFrame.dimensions.x, backgroundFrame.dimensions.y - 75.0f);

        divider.gameObject.SetActive(false);
        skipButton.gameObject.SetActive(false);
        actionButton.gameObject.SetActive(false);
        okButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Places ok, action and skip in one row at x -400, 0 and 400, with y -275 and z -1, then hides
    /// the close button.
    /// </summary>
    public void SetUpInProgressSkippableReelsView() {
        okButton.transform.localPosition = new Vector3(-400.0f, -275.0f, -1.0f);
        actionButton.transform.localPosition = new Vector3(0.0f, -275.0f, -1.0f);
        skipButton.transform.localPosition = new Vector3(400.0f, -275.0f, -1.0f);
        RemoveCloseButton();
    }

    /// <summary>
    /// The action button takes over the close button's local position before the close button is
    /// hidden.
    /// </summary>
    public void SetUpInProgressReelsView() {
        actionButton.transform.localPosition = closeButton.transform.localPosition;
        RemoveCloseButton();
    }

    /// <summary>
    /// Each press handler invokes its callback only when one is assigned; otherwise the press does
    /// nothing.
    /// </summary>
    public void ActionButtonPressed() {
        if (actionButtonCallback != null) {
            actionButtonCallback();
        }
    }

    public void SkipButtonPressed() {
        if (skipButtonCallback != null) {
            skipButtonCallback();
        }
    }

    public void CloseButtonPressed() {
        if (closeButtonCallback != null) {
            closeButtonCallback();
        }
    }

    public void OkButtonPressed() {
        if (okButtonCallback != null) {
            okButtonCallback();
        }
    }

}
