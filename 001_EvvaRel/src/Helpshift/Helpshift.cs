#if UNITY_ANDROID
#elif UNITY_IPHONE
#endif

namespace Helpshift
{
    public interface IDexLoaderListener
    {
        void onDexLoaded();
    }

    public interface IWorkerMethodDispacther
    {
        void resolveAndCallApi(string methodIdentifier, string api, object[] args);
    }
}
