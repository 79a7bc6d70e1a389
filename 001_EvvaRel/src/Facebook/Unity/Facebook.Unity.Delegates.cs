/*
 * Declares callback signatures for typed results, Unity visibility changes and initialization
 * completion.
 */
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void InitDelegate();
}
