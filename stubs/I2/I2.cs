// Stand-in for I2 Localization: the current language and term lookup; with no translations
// loaded, a term translates to itself. A Localize component shows its term's translation in the
// text component beside it; a LocalizationParamsManager keeps the parameter values set on it.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Stands in for I2's language switch and term lookup. Setting CurrentLanguage to a new value
    /// raises OnLocalizeEvent. Localize writes the looked-up text into a TMP_Text or UI Text on its
    /// own game object.
    /// </summary>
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

    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
    {
        private readonly Dictionary<string, string> _params = new Dictionary<string, string>();

        public string GetParameterValue(string ParamName) => _params.TryGetValue(ParamName, out var v) ? v : null;

        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true) => _params[ParamName] = ParamValue;
    }

    public class Localize : MonoBehaviour
    {
        private string _term = "";

        public string Term
        {
            get => _term;
            set => SetTerm(value);
        }

        public void SetTerm(string primary)
        {
            _term = primary;
            var translation = LocalizationManager.GetTranslation(primary);
            var tmp = GetComponent<TMPro.TMP_Text>();
            if (tmp != null) tmp.text = translation;
            var text = GetComponent<UnityEngine.UI.Text>();
            if (text != null) text.text = translation;
        }
    }
}
