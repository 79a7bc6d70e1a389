#if UNITY_ANDROID
using EvvaRel.Helpshift;
#elif UNITY_IPHONE
using EvvaRel.Helpshift;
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
