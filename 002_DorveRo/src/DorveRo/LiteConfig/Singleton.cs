namespace DorveRo.LiteConfig
{
    /// <summary>
    /// The Singleton this namespace's callers name; it is DorveRo.Singleton, so each type has one
    /// instance whichever namespace's Singleton reaches it.
    /// </summary>
    public class Singleton<I, T> : DorveRo.Singleton<I, T> where T : I where I : class
    {
    }
}
