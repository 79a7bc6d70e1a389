/// <summary>
/// A Rotation set up under the names the idle effects use: degrees a second about each axis.
/// </summary>
public class AutoRotate : Rotation
{
	public float RotateSpeedX { get { return rotationSpeedX; } set { rotationSpeedX = value; } }
	public float RotateSpeedY { get { return rotationSpeedY; } set { rotationSpeedY = value; } }
	public float RotateSpeedZ { get { return rotationSpeedZ; } set { rotationSpeedZ = value; } }
}
