// Stand-in for I2 Localization: the current language and term lookup; with no translations
// loaded, a term translates to itself.
namespace I2.Loc
{
    public delegate void OnLocalizeCallback();

    public static class LocalizationManager
    {
        private static string _currentLanguage = "English";

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                if (_currentLanguage == value) return;
                _currentLanguage = value;
                OnLocalizeEvent?.Invoke();
            }
        }

        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, UnityEngine.GameObject localParametersRoot = null,
            string overrideLanguage = null, bool allowLocalizedParameters = true) => Term;

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, UnityEngine.GameObject localParametersRoot = null,
            string overrideLanguage = null, bool allowLocalizedParameters = true) => Term;
    }
}
