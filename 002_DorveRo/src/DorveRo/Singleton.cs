namespace DorveRo
{
    /// <summary>
    /// The one Singleton every DorveRo namespace names. A single-type singleton keeps its instance
    /// where DorveRo.CacheDataManager.Singleton does (one shared container object); an interface
    /// singleton where DorveRo.Network.Singleton does, so NetworkManager and the other interface
    /// managers are the same instance under every name. Files in any DorveRo.* namespace find this
    /// one before the Singletons their using lines import.
    /// </summary>
    public class Singleton<T> : DorveRo.CacheDataManager.Singleton<T> where T : class
    {
    }

    public class Singleton<I, T> : DorveRo.Network.Singleton<I, T> where T : I where I : class
    {
    }
}
