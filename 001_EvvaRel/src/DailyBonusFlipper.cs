/*
 * A wheel flipper that also turns a highlight over the current segment.
 */
using UnityEngine;

public class DailyBonusFlipper : WheelBonusFlipper
{
    public GameObject segmentHighlightSprite;

    public override void setTargetWheel(WheelBonusCore newWheel)
    {
        base.setTargetWheel(newWheel);
        segmentHighlightSprite = UnityEngine.Object.Instantiate(segmentHighlightSprite);
        segmentHighlightSprite.transform.parent = targetWheel;
        segmentHighlightSprite.transform.localPosition = Vector3.zero;
        segmentHighlightSprite.transform.localRotation = Quaternion.identity;
    }

    protected override void UpdateFlipper()
    {
        base.UpdateFlipper();
        // As a child of the wheel, the highlight would spin with it. Subtracting the wheel's z
        // angle cancels that spin before the flipper offset is added. With the wheel at 90, a
        // ratio of 0.5 and 36 degrees per notch, the result is -90 + 18 = -72.
        segmentHighlightSprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -(targetWheel.localEulerAngles.z) + (flipperRatio * degreesBetweenNotches)));
    }
}
