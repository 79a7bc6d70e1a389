/*
 * Two-value environment setting for the Adjust SDK: Sandbox (0) and Production (1).
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox = 0,
        Production = 1
    }
}
