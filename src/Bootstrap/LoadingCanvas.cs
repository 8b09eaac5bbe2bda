/*
 * Restores the saved language, then loads the Menu scene in the background while a loading label
 * cycles its dots. Start maps the stored integer code to a localization name and starts LoadMenu.
 * LoadMenu holds back scene activation until loading reaches 90% progress. It then plays a blink
 * animation once and starts WaitForBlink, which allows activation 3.2 seconds later. The
 * _isBlinking flag keeps the blink and its timer from starting again.
 */
using System.Collections;
using I2.Loc;
using Menus;
using Sirenix.OdinInspector;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Bootstrap
{
    public class LoadingCanvas : MonoBehaviour
    {
        public TextMeshProUGUI LoadingValue;
        public SkeletonGraphic LoadingFries;
        private WaitForEndOfFrame _waitForEndOfFrame;
        private bool _isBlinking;

        #region Messages

        private void Start()
        {
            // A missing key and an unknown saved code both fall back to English.
            if (Game.SaveManager.HasKey(SettingsConstants.LanguageKey))
            {
                switch(Game.SaveManager.GetInt(SettingsConstants.LanguageKey, 0))
                {
                    case SettingsConstants.GermanValue:
                        LocalizationManager.CurrentLanguage = "German";
                        break;
            
                    case SettingsConstants.SimplifiedChineseValue:
                        LocalizationManager.CurrentLanguage = "Simplified Chinese";
                        break;
            
                    case SettingsConstants.FrenchValue:
                        LocalizationManager.CurrentLanguage = "French";
                        break;
            
                    case SettingsConstants.BrazilianPortugueseValue:
                        LocalizationManager.CurrentLanguage = "Portuguese Brazil";
                        break;
            
                    case SettingsConstants.RussianValue:
                        LocalizationManager.CurrentLanguage = "Russian";
                        break;
            
                    case SettingsConstants.JapaneseValue:
                        LocalizationManager.CurrentLanguage = "Japanese";
                        break;

                    case SettingsConstants.IcelandicValue:
                        LocalizationManager.CurrentLanguage = "Icelandic";
                        break;
                    
                    default:
                        LocalizationManager.CurrentLanguage = "English";
                        break;
                }
            }
            else
            {
                LocalizationManager.CurrentLanguage = "English";
            }

            _waitForEndOfFrame = new WaitForEndOfFrame();
            StartCoroutine(LoadMenu());
        }

        #endregion

        #region Coroutines

        private IEnumerator LoadMenu()
        {
            // Waiting for the end of the first frame lets this canvas draw before the scene load
            // begins.
            yield return _waitForEndOfFrame;

            var asyncOperation = SceneManager.LoadSceneAsync("Menu");
            // With activation held back, Unity stops progress at 0.9 and keeps isDone false. The
            // loop below therefore runs until WaitForBlink allows activation.
            asyncOperation.allowSceneActivation = false;

            while (!asyncOperation.isDone)
            {
                // Progress stays at 0.9 on every later pass, so the _isBlinking check keeps the
                // blink and its timer to a single start.
                if (asyncOperation.progress >= 0.9f && !_isBlinking)
                {
                    _isBlinking = true;
                    LoadingFries.AnimationState.AddAnimation(0, "blink", false, 0);
                    StartCoroutine(WaitForBlink(asyncOperation));
                }

                // The loop polls every half second, which also paces the dots. The scene can
                // activate up to 0.5 s after the blink timer ends.
                yield return new WaitForSeconds(0.5f);

                // Cycles the label through empty, one, two and three dots. A length of three or
                // more resets it, so "..." becomes "".
                switch (LoadingValue.text.Length)
                {
                    case 0:
                        LoadingValue.text = ".";
                        break;

                    case 1:
                        LoadingValue.text = "..";
                        break;
                    
                    case 2:
                        LoadingValue.text = "...";
                        break;
                    
                    default:
                        LoadingValue.text = "";
                        break;
                }
            }
        }

        private static IEnumerator WaitForBlink(AsyncOperation asyncOperation)
        {
            yield return new WaitForSeconds(3.2f);
            // Allowing activation completes the load, which ends the loop in LoadMenu and switches
            // to the Menu scene.
            asyncOperation.allowSceneActivation = true;
        }

        #endregion
    }
}
