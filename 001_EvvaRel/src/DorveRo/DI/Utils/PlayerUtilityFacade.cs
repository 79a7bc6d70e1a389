
/*
 * Groups the prefs adapter and the progress manager behind one interface, returning the exact
 * instances given at construction with no wrapping or null checks.
 */
namespace DorveRo.DI.Utils {
    public class PlayerUtilityFacade : IPlayerUtilityFacade {
        private readonly IPlayerPrefsAdapter _prefs;
        private readonly IPlayerProgressManager _progress;

        public PlayerUtilityFacade(IPlayerPrefsAdapter prefs, IPlayerProgressManager progress) {
            _prefs = prefs;
            _progress = progress;
        }

        public IPlayerPrefsAdapter PlayerPrefs {
            get { return _prefs; }
        }

        public IPlayerProgressManager PlayerProgress {
            get { return _progress; }
        }
    }
}
