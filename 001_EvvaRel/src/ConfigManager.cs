/*
 * Keeps one shared game config, network config and analytics config in static holders. Whichever
 * of Initialize or the Get* factories fills a holder first keeps it, and later values are ignored.
 */
using DorveRo.Network;

public class ConfigManager : Manager
{
    static private ConfigManager instance;

    static private SlotsConfig _Config;
    /// <summary>
    /// If the holder is empty, this asks Manager.GetInstance for the singleton, then returns the
    /// holder, which stays null if nothing filled it.
    /// </summary>
    static public  SlotsConfig Config
    {
        get
        {
            if(_Config == null)
                GetInstance();

            return _Config;
        }
    }

    static private CommonNetworkConfig _Network;
    static public  CommonNetworkConfig Network
    {
        get
        {
            if(_Network == null)
                GetInstance();

            return _Network;
        }
    }

    static private DorveRo.Analytics.AnalyticsConfig _Analytics;
    static public DorveRo.Analytics.AnalyticsConfig Analytics
    {
        get
        {
            if (_Analytics == null)
                GetInstance();

            return _Analytics;
        }
    }

    public ConfigManager()
    {
    }

    static protected ConfigManager GetInstance()
    {
        return Manager.GetInstance(ref instance);
    }

    protected void Initialize(SlotsConfig c, CommonNetworkConfig n, DorveRo.Analytics.AnalyticsConfig a)
    {
        if(_Config == null)
            _Config = c;

        if(_Network == null)
            _Network = n;

        if(_Analytics == null)
            _Analytics = a;
    }

    /// <summary>
    /// Creates a T only when the holder is empty; the as cast returns null if a config of an
    /// unrelated type was stored first.
    /// </summary>
    static public T Get<T>() where T:SlotsConfig,new()
    {
        if(_Config == null)
            _Config = new T();

        return _Config as T;
    }
    static public T GetNetwork<T>() where T:CommonNetworkConfig,new()
    {
        if(_Network == null)
            _Network = new T();

        return _Network as T;
    }
    static public T GetAnalytics<T>() where T:DorveRo.Analytics.AnalyticsConfig,new()
    {
        if (_Analytics == null)
            _Analytics = new T();

        return _Analytics as T;
    }
}
