/// <summary>
/// Holds three inspector-set promo bundle id strings; Start does nothing.
/// </summary>
public class PromoTester : UnityEngine.MonoBehaviour
{
	public string BlockerBundleId;
	public string BottomBannerBundleId;
	public string StoreBundleId;

	void Start ()
	{
	}
}
