/*
 * Abstract spin button built on ScalingButton. It holds the text meshes, a particle reference,
 * shared state colors, and the setters every concrete button must implement.
 */
using UnityEngine;

public abstract class SpinButtonBase : ScalingButton
/////////////////////////////////////////
{
	public tk2dTextMesh typeText;
	public tk2dTextMesh spinText;
	public tk2dTextMesh amountText;
	/// <summary>
	/// The new modifier hides the ScalingButton member of the same name, so code typed as
	/// ScalingButton reads the base member, not this field.
	/// </summary>
	new public ParticleSystem sparkles;

	public static Color COLOR_INACTIVE = new Color(Util.col(200), Util.col(200), Util.col(200), 1);
	public static Color COLOR_NORMAL = new Color(Util.col(126), Util.col(255), Util.col(000), 1);
	public static Color COLOR_PULSE = new Color(Util.col(126), Util.col(255), Util.col(000), 1);
	public static Color COLOR_FREESPIN = new Color(Util.col(252), Util.col(043), Util.col(255), 1);

	public abstract void SetTypeText(string text);
	public abstract void SetSpinText(string text);
	public abstract void SetAmount(long amount);
	public abstract void SetButtonEnabledWithColor(bool isEnabled, Color color);
	public abstract void SetColor(Color target);
}
