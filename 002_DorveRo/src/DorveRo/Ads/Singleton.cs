namespace DorveRo.Ads
{
    /// <summary>
    /// The Singleton this namespace's callers name; it is DorveRo.Singleton, so each type has one
    /// instance whichever namespace's Singleton reaches it.
    /// </summary>
    public class Singleton<T> : DorveRo.Singleton<T> where T : class
    {
    }
}
