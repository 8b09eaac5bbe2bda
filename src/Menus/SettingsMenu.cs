/*
 * Drives an in-game settings window. It loads saved audio, video and gameplay choices into its
 * sliders, toggles and dropdowns, then applies and saves each change the player makes. Awake fills
 * the controls from SaveManager through PreSetup before any listener is attached. After that,
 * writing a control's value fires its handler just as a player edit would. Audio handlers push
 * volumes and mutes to MasterAudio and share flag pairs, so a mute toggle and its slider can set
 * each other without looping. Video changes go through Screen.SetResolution and a countdown panel
 * that reverts unless accepted, while header buttons switch panels and rewire controller
 * navigation.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Game;
using I2.Loc;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Menus
{
    /// <summary>
    /// Awake needs a scene object tagged "Game" that carries a GameManager, and CloseReceiver must
    /// be set before the close button is used.
    /// </summary>
    public class SettingsMenu : SerializedMonoBehaviour
    {
        /// <summary>
        /// Implemented by whoever opens the window. The close button calls it just before
        /// MenuContent is hidden.
        /// </summary>
        public interface ISettingsCloseReceiver
        {
            void OnSettingsWindowClosed();
        }
        
        /// <summary>
        /// Found by tag in Awake, so any value assigned in the inspector is replaced. PreSetup
        /// reads its GameSkin, and OnSkinChanged and OnDisable call into it.
        /// </summary>
        public GameManager Game;
        /// <summary>
        /// Hidden by the close button. This component's OnDisable, which saves, runs from that only
        /// if this object is MenuContent or sits under it.
        /// </summary>
        public GameObject MenuContent;
        
        /// <summary>
        /// Each volume slider pairs with a mute toggle. The toggle being on means muted, and while
        /// muted the slider shows 0 and the real volume stays under its save key.
        /// </summary>
        [BoxGroup("Audio", true, true)]
        [SerializeField] Slider _masterVolumeSlider = default;
        [BoxGroup("Audio")]
        [SerializeField] Toggle _masterVolumeToggle = default;
        [BoxGroup("Audio")]
        [SerializeField] Slider _musicVolumeSlider = default;
        [BoxGroup("Audio")]
        [SerializeField] Toggle _musicVolumeToggle = default;
        [BoxGroup("Audio")]
        [SerializeField] Slider _ambienceVolumeSlider = default;
        [BoxGroup("Audio")]
        [SerializeField] Toggle _ambienceVolumeToggle = default;
        [BoxGroup("Audio")]
        [SerializeField] Slider _sfxVolumeSlider = default;
        [BoxGroup("Audio")]
        [SerializeField] Toggle _sfxVolumeToggle = default;

        /// <summary>
        /// The screen dropdown index chooses a FullScreenMode in OnResolutionChanged, and the
        /// resolution dropdown index is an index into _availableMenuResolutions.
        /// </summary>
        [BoxGroup("Video", true, true)]
        [SerializeField] Dropdown _screenDropdown = default;
        [BoxGroup("Video")]
        [SerializeField] Dropdown _resolutionDropdown = default;
        [BoxGroup("Video")]
        [SerializeField] Dropdown _fpsDropdown = default;
        [BoxGroup("Video")]
        [SerializeField] Toggle _buildingAnimationToggle = default;
        [BoxGroup("Video")]
        [SerializeField] Toggle _characterAnimationToggle = default;
        [BoxGroup("Video")]
        [SerializeField] Toggle _largeCursorToggle = default;
        [BoxGroup("Video")]
        [SerializeField] GameObject _screenContainer;
        [BoxGroup("Video")]
        [SerializeField] GameObject _resolutionContainer;
        
        /// <summary>
        /// These toggles save 1 or 0 under their keys and mirror the value into
        /// Settings.CurrentSettings.Instance.
        /// </summary>
        [BoxGroup("Gameplay", true, true)]
        [SerializeField] Toggle _enableTutorialToggle = default;
        [BoxGroup("Gameplay")]
        [SerializeField] Dropdown _languageDropdown;
        [BoxGroup("Gameplay")]
        [SerializeField] Dropdown _skinDropdown;
        [BoxGroup("Gameplay", true, true)]
        [SerializeField] Toggle _enableOnlineEmojisToggle = default;
        [BoxGroup("Gameplay", true, true)]
        [SerializeField] Toggle _clickOutsideWindowsToCloseThem = default;
        
        /// <summary>
        /// Resets only the panel that is visible when it is clicked, as chosen in SetDefault.
        /// </summary>
        [BoxGroup("Video")]
        [SerializeField] Button _defaultButton = default;

        /// <summary>
        /// Watched in Start, where reaching either end of its travel moves controller focus.
        /// </summary>
        [BoxGroup("About", true, true)]
        [SerializeField] private Scrollbar _aboutSlider = default;

        /// <summary>
        /// Only one of these panels is active at a time, and ChangeSettingPanel tracks it in
        /// _currentSettingsPanel.
        /// </summary>
        [BoxGroup("UI", true, true)]
        [SerializeField] SettingsMenuPanel _audioPanel = default;
        [BoxGroup("UI")]
        [SerializeField] SettingsMenuPanel _videoPanel = default;
        [BoxGroup("UI")]
        [SerializeField] SettingsMenuPanel _gameplayPanel = default;
        [BoxGroup("UI")]
        [SerializeField] SettingsMenuPanel _controlsPanel = default;
        [BoxGroup("UI")]
        [SerializeField] SettingsMenuPanel _controlsPanelSwitch = default;
        [BoxGroup("UI")]
        [SerializeField] SettingsMenuPanel _aboutPanel = default;
        
        [BoxGroup("UI")]
        [SerializeField] Button _audioButton = default;
        [BoxGroup("UI")]
        [SerializeField] Button _videoButton = default;
        [BoxGroup("UI")]
        [SerializeField] Button _gameplayButton = default;
        [BoxGroup("UI")]
        [SerializeField] Button _controlsButton = default;
        [BoxGroup("UI")]
        [SerializeField] Button _aboutButton = default;
        [BoxGroup("UI")]
        [SerializeField] Button _closeButton = default;
        
        /// <summary>
        /// Shown by ShowResolutionConfirmationPanel. While it is active, SetFirstSelectedObject
        /// focuses its No button.
        /// </summary>
        [BoxGroup("UI")]
        [SerializeField] GameObject _resolutionConfirmationPanel = default;
        [BoxGroup("UI")]
        [SerializeField] TextMeshProUGUI _rcpCounter = default;
        [BoxGroup("UI")]
        [SerializeField] Button _rcpYesButton = default;
        [BoxGroup("UI")]
        [SerializeField] Button _rcpNoButton = default;
        
        [BoxGroup("UI")]
        [SerializeField] private GameObject _switchControllerWarning;
        [BoxGroup("UI")]
        [SerializeField] private Button _controlsSwitchSetupButton;
        [BoxGroup("UI")]
        [SerializeField] private Button _controlsKeysMouseButton;
        [BoxGroup("UI")]
        [SerializeField] private Button _controlsControllerButton;
        [BoxGroup("UI")]
        [SerializeField] private Image _controlsKeysMouseImage;
        [BoxGroup("UI")]
        [SerializeField] private Image _controlsControllerImage;
        /// <summary>
        /// One of the two control layouts is shown at a time, swapped by the keys/mouse and
        /// controller buttons wired in Awake.
        /// </summary>
        [BoxGroup("UI")]
        [SerializeField] private RectTransform _controlsKeysMousePanel;
        [BoxGroup("UI")]
        [SerializeField] private RectTransform _controlsControllerPanel;
        
        [BoxGroup("UI")]
        [SerializeField] private Localize _clickOutsideLabel;

        /// <summary>
        /// The panel that ChangeSettingPanel hides on the next switch. Awake points it at the audio
        /// panel, and Awake runs before OnEnable, so the first switch always has a panel to hide.
        /// </summary>
        private SettingsMenuPanel _currentSettingsPanel;

        /// <summary>
        /// A mute toggle handler sets its flag just before writing its slider. The slider handler
        /// sees the flag, clears it and returns, so that write is neither applied to audio nor
        /// saved.
        /// </summary>
        private bool _justPressedMasterMute;
        private bool _justPressedMusicMute;
        private bool _justPressedAmbienceMute;
        private bool _justPressedSfxMute;

        /// <summary>
        /// A slider handler sets its flag when it finds its toggle muted and is about to clear that
        /// toggle. The toggle handler then takes its short path: it unmutes without moving the
        /// slider, and clears the flag.
        /// </summary>
        private bool _fiddlingWithMasterVolumeWhenMuted;
        private bool _fiddlingWithMusicVolumeWhenMuted;
        private bool _fiddlingWithAmbienceVolumeWhenMuted;
        private bool _fiddlingWithSfxVolumeWhenMuted;

        /// <summary>
        /// Handle of the running countdown, kept so that OK and Cancel can stop it. It is null when
        /// no confirmation is pending.
        /// </summary>
        private Coroutine _resolutionChangeCoroutine;
        
        /// <summary>
        /// Screen size and mode captured at the start of OnResolutionChanged, before the new
        /// setting takes effect. CancelResolutionChange compares against these to find what to
        /// restore.
        /// </summary>
        private Vector2Int _oldResolution;
        private FullScreenMode _oldFullScreenMode;

        /// <summary>
        /// Raised by CancelResolutionChange just before it writes a dropdown back. The
        /// OnResolutionChanged call that this write triggers applies the old setting, clears the
        /// flag and starts no countdown.
        /// </summary>
        private bool _cancelingResolutionChange;
        
        /// <summary>
        /// Distinct screen sizes in the same order as the resolution dropdown's options, so a
        /// dropdown index is also a list index. PreSetup fills it once.
        /// </summary>
        private List<Vector2Int> _availableMenuResolutions = new List<Vector2Int>();
        
        /// <summary>
        /// Must be assigned before the close button is clicked, since that handler calls it
        /// directly.
        /// </summary>
        [HideInInspector] public ISettingsCloseReceiver CloseReceiver;

        /// <summary>
        /// Controls are seeded by PreSetup before any listener exists, so those first writes call
        /// no handler and nothing is saved back at load. Every listener ignores the event argument
        /// and rereads its control instead.
        /// </summary>
        private void Awake()
        {
            Game = GameObject.FindGameObjectWithTag("Game").GetComponent<GameManager>();

            PreSetup();

            // Audio
            _masterVolumeSlider.onValueChanged.AddListener(a => { OnMasterVolumeChanged(); });
            _masterVolumeToggle.onValueChanged.AddListener(a => { OnMasterToggleChanged(); });
            _musicVolumeSlider.onValueChanged.AddListener(a => { OnMusicVolumeChanged(); });
            _musicVolumeToggle.onValueChanged.AddListener(a => { OnMusicToggleChanged(); });
            _ambienceVolumeSlider.onValueChanged.AddListener(a => { OnAmbienceVolumeChanged(); });
            _ambienceVolumeToggle.onValueChanged.AddListener(a => { OnAmbienceToggleChanged(); });
            _sfxVolumeSlider.onValueChanged.AddListener(a => { OnSfxVolumeChanged(); });
            _sfxVolumeToggle.onValueChanged.AddListener(a => { OnSfxToggleChanged(); });
            
            _defaultButton.onClick.AddListener(SetDefault);
            
            // Video
            _screenDropdown.onValueChanged.AddListener(a => { OnResolutionChanged(); });
            _resolutionDropdown.onValueChanged.AddListener(a => { OnResolutionChanged(); });
            _fpsDropdown.onValueChanged.AddListener(a => { OnFpsChanged(); });
            _buildingAnimationToggle.onValueChanged.AddListener(a => { OnBuildingAnimationToggleChanged(); });
            _characterAnimationToggle.onValueChanged.AddListener(a => { OnCharacterAnimationToggleChanged(); });
            _largeCursorToggle.onValueChanged.AddListener(a => { OnLargeCursorToggleChanged(); });

            // Gameplay
            _enableTutorialToggle.onValueChanged.AddListener(a => { OnTutorialToggleChanged(); });
            _enableOnlineEmojisToggle.onValueChanged.AddListener(a =>
            {
                OnOnlineEmojisChanged();
            });
            _clickOutsideWindowsToCloseThem.onValueChanged.AddListener(a =>
            {
                OnClickOutsideWindowsToCloseThemChanged();
            });
            _languageDropdown.onValueChanged.AddListener(a =>
            {
                OnLanguageChanged();
            });
            _skinDropdown.onValueChanged.AddListener(a =>
            {
                OnSkinChanged();
            });
            
            _rcpYesButton.onClick.AddListener(OkResolutionChange);
            _rcpNoButton.onClick.AddListener(CancelResolutionChange);
            
            // All panels start hidden. OnEnable shows the audio panel through ChangeSettingPanel.
            _audioPanel.gameObject.SetActive(false);
            _videoPanel.gameObject.SetActive(false);
            _gameplayPanel.gameObject.SetActive(false);
            _controlsPanel.gameObject.SetActive(false);
            _controlsPanelSwitch.gameObject.SetActive(false);
            _aboutPanel.gameObject.SetActive(false);
            _currentSettingsPanel = _audioPanel;
            
            _audioButton.onClick.AddListener(() =>
            {
                ChangeSettingPanel(_audioButton, _audioPanel);
            });
        
            _videoButton.onClick.AddListener(() =>
            {
                ChangeSettingPanel(_videoButton, _videoPanel);
            });
        
            _gameplayButton.onClick.AddListener(() =>
            {
                ChangeSettingPanel(_gameplayButton, _gameplayPanel);
            });

            _switchControllerWarning.SetActive(false);
            _controlsButton.onClick.AddListener(() =>
            {
                ChangeSettingPanel(_controlsButton, _controlsPanel);
            });

            _aboutButton.onClick.AddListener(() =>
            {
                ChangeSettingPanel(_aboutButton, _aboutPanel);
            });

            // The colours are captured from the Audio button before any switch recolours it. The
            // selected look is that same block with normalColor replaced by its disabledColor, and
            // the controls sub-tab buttons below reuse both blocks.
            _defaultHeaderColorBlock = _audioButton.colors;
            _selectedHeaderColorBlock = _defaultHeaderColorBlock;
            _selectedHeaderColorBlock.normalColor = _defaultHeaderColorBlock.disabledColor;
            
            // The keys/mouse layout is shown first. Each of the two buttons below shows its own
            // layout, hides the other and takes the selected colours.
            _controlsKeysMousePanel.gameObject.SetActive(true);
            _controlsControllerPanel.gameObject.SetActive(false);
            
            _controlsKeysMouseButton.onClick.AddListener(() =>
            {
                _controlsKeysMousePanel.gameObject.SetActive(true);
                _controlsControllerPanel.gameObject.SetActive(false);
                _controlsKeysMouseButton.colors = _selectedHeaderColorBlock;
                _controlsControllerButton.colors = _defaultHeaderColorBlock;
            });
            
            _controlsControllerButton.onClick.AddListener(() =>
            {
                _controlsKeysMousePanel.gameObject.SetActive(false);
                _controlsControllerPanel.gameObject.SetActive(true);
                _controlsKeysMouseButton.colors = _defaultHeaderColorBlock;
                _controlsControllerButton.colors = _selectedHeaderColorBlock;
            });
            
            // The receiver is notified before the content is hidden.
            _closeButton.onClick.AddListener(() =>
            {
                CloseReceiver.OnSettingsWindowClosed();
                MenuContent.SetActive(false);
            });
        }

        private void Start()
        {
            _aboutSlider.onValueChanged.AddListener(x =>
            {
                // Values within 0.001 of 1 or 0 send focus to the About header or the Close
                // button, moving controller focus out of the scrolled text.
                if (x >= 0.999f)
                {
                    EventSystem.current.SetSelectedGameObject(_aboutButton.gameObject);
                }
                else if (x <= 0.001f)
                {
                    EventSystem.current.SetSelectedGameObject(_closeButton.gameObject);
                }
            });
        }
        
        /// <summary>
        /// Focuses the No button while a resolution change awaits an answer, so a confirm press
        /// defaults to reverting. Otherwise it focuses the Audio header.
        /// </summary>
        public void SetFirstSelectedObject()
        {
            if (_resolutionConfirmationPanel.gameObject.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(_rcpNoButton.gameObject);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(_audioButton.gameObject);
            }
        }

        /// <summary>
        /// Each time the window is enabled it goes back to the audio panel, and the selection is
        /// set at the end of the frame through SetFirstSelectedObjectLate.
        /// </summary>
        void OnEnable()
        {
            ChangeSettingPanel(_audioButton, _audioPanel);
            StartCoroutine(SetFirstSelectedObjectLate());
        }
        
        /// <summary>
        /// Closes any dropdown list left open and restores the camera aspect through GameManager.
        /// It then calls SaveManager.Save after the SetInt and SetFloat writes made by the
        /// handlers.
        /// </summary>
        void OnDisable()
        {
            ResetDropdown(_screenDropdown);
            ResetDropdown(_resolutionDropdown);
            ResetDropdown(_fpsDropdown);
            ResetDropdown(_languageDropdown);
            ResetDropdown(_skinDropdown);
            GameManager.SetCameraToGamesAspectRatio();
            SaveManager.Save();
        }

        /// <summary>
        /// A Dropdown keeps its open list as a child named "Dropdown List". Destroying that child
        /// stops a list left open at close from showing again, and nothing happens when no list is
        /// open.
        /// </summary>
        static void ResetDropdown(Dropdown dropdown)
        {
            Transform t = dropdown.transform.Find("Dropdown List");
            if(t != null)
                Destroy(t.gameObject);
        }
   
        /// <summary>
        /// Waits until the end of the frame, so the selection is made after the panel switched on
        /// in OnEnable has gone through that frame.
        /// </summary>
        IEnumerator SetFirstSelectedObjectLate()
        {
            yield return new WaitForEndOfFrame();
            SetFirstSelectedObject();
        }

        /// <summary>
        /// Resets only the visible panel; with Controls or About shown, the button does nothing.
        /// Each reset writes control values, so the usual handlers apply and save the defaults.
        /// </summary>
        private void SetDefault()
        {
            if (_audioPanel.gameObject.activeInHierarchy)
            {
                SetDefaultAudio();
            }
            else if (_videoPanel.gameObject.activeInHierarchy)
            {
                SetDefaultVideo();
            }
            else if (_gameplayPanel.gameObject.activeInHierarchy)
            {
                SetDefaultGamePlay();
            }
        }

        /// <summary>
        /// Turns both animation toggles on and picks 60 FPS through the dropdown, whose handlers
        /// save them. The screen call passes the current width, height and mode, so the mode and
        /// resolution dropdowns keep their selections and no confirmation opens.
        /// </summary>
        private void SetDefaultVideo()
        {
            _characterAnimationToggle.isOn = true;
            _buildingAnimationToggle.isOn = true;
            _fpsDropdown.value = SettingsConstants.Fps60;

            Screen.SetResolution(Screen.width, Screen.height, Screen.fullScreenMode);
        }

        /// <summary>
        /// The toggles and the language dropdown fire their handlers only when their value actually
        /// changes. The two Settings assignments set those values directly either way, and the skin
        /// dropdown is left unchanged.
        /// </summary>
        private void SetDefaultGamePlay()
        {
            _enableTutorialToggle.isOn = true;
            _enableOnlineEmojisToggle.isOn = true;
            Settings.CurrentSettings.Instance.EnabledOnlineEmojis = _enableOnlineEmojisToggle.isOn;
            _clickOutsideWindowsToCloseThem.isOn = true;
            Settings.CurrentSettings.Instance.EnableClickOutsideWindowsToCloseThem = _clickOutsideWindowsToCloseThem.isOn;
            _languageDropdown.value = SettingsConstants.English;
        }

        /// <summary>
        /// Clearing the mute toggles first runs each muted channel's unmute path before the sliders
        /// get their defaults. Those default writes then go through the volume handlers, which
        /// apply and save them.
        /// </summary>
        private void SetDefaultAudio()
        {
            _masterVolumeToggle.isOn = false;
            _musicVolumeToggle.isOn = false;
            _ambienceVolumeToggle.isOn = false;
            _sfxVolumeToggle.isOn = false;
            _masterVolumeSlider.value = SettingsConstants.DefaultMasterVolume;
            _musicVolumeSlider.value = SettingsConstants.DefaultVolume;
            _ambienceVolumeSlider.value = SettingsConstants.DefaultVolume;
            _sfxVolumeSlider.value = SettingsConstants.DefaultVolume;
        }
        
        /// <summary>
        /// Header button looks, captured in Awake. The selected one differs from the default only
        /// in normalColor.
        /// </summary>
        private UnityEngine.UI.ColorBlock _defaultHeaderColorBlock;
        private UnityEngine.UI.ColorBlock _selectedHeaderColorBlock;

        /// <summary>
        /// Hides the current panel and shows the new one. It then paints every header with the
        /// default look and the clicked header with the selected look, and rewires controller
        /// navigation to the new panel.
        /// </summary>
        private void ChangeSettingPanel(Button button, SettingsMenuPanel newPanel)
        {
            _currentSettingsPanel.gameObject.SetActive(false);
            _currentSettingsPanel = newPanel;
            newPanel.gameObject.SetActive(true);

            _audioButton.colors = _defaultHeaderColorBlock;
            _videoButton.colors = _defaultHeaderColorBlock;
            _gameplayButton.colors = _defaultHeaderColorBlock;
            _controlsButton.colors = _defaultHeaderColorBlock;
            _aboutButton.colors = _defaultHeaderColorBlock;
            button.colors = _selectedHeaderColorBlock;

            if (newPanel.FirstSelectedObject)
            {
                // Navigation is a struct, so each copy is edited and then assigned back; editing
                // the copy alone would change nothing. Pressing down from any header then lands on
                // the panel's first selectable.
                var audioButton = _audioButton.navigation;
                var videoButton = _videoButton.navigation;
                var gameplayButton = _gameplayButton.navigation;
                var controlsButton = _controlsButton.navigation;
                var aboutButton = _aboutButton.navigation;

                audioButton.selectOnDown = newPanel.FirstSelectedObject;
                videoButton.selectOnDown = newPanel.FirstSelectedObject;
                gameplayButton.selectOnDown = newPanel.FirstSelectedObject;
                controlsButton.selectOnDown = newPanel.FirstSelectedObject;
                aboutButton.selectOnDown = newPanel.FirstSelectedObject;

                _audioButton.navigation = audioButton;
                _videoButton.navigation = videoButton;
                _gameplayButton.navigation = gameplayButton;
                _controlsButton.navigation = controlsButton;
                _aboutButton.navigation = aboutButton;
            }

            // Default and Close go up to the panel's last selectable and down to the clicked
            // header, which closes the navigation loop. When a panel has no first or last object,
            // the links set for an earlier panel are kept.
            if (newPanel.LastSelectedObject)
            {
                var defaultButton = _defaultButton.navigation;
                var closeButton = _closeButton.navigation;

                defaultButton.selectOnUp = newPanel.LastSelectedObject;
                defaultButton.selectOnDown = button;
            
                closeButton.selectOnUp = newPanel.LastSelectedObject;
                closeButton.selectOnDown = button;

                _defaultButton.navigation = defaultButton;
                _closeButton.navigation = closeButton;
            }
        }

        /// <summary>
        /// Seeds a slider and mute toggle pair from saved keys. A saved volume replaces
        /// defaultVolume, and a saved mute of 1 forces the slider to 0 and turns the toggle on.
        /// Example: saved 0.6 with mute 1 gives slider 0 and toggle on; saved 0.6 with no mute key
        /// gives 0.6 and toggle off; neither key gives defaultVolume and toggle off.
        /// </summary>
        private static void PreSetupVolume(Slider slider, Toggle toggle, string sliderKey, string toggleKey, float defaultVolume)
        {
            var isOn = false;
            if (SaveManager.HasKey(sliderKey))
            {
                defaultVolume = SaveManager.GetFloat(sliderKey, 0f);
            }
            if (SaveManager.HasKey(toggleKey))
            {
                isOn = SaveManager.GetInt(toggleKey, 0) == 1;
                if (isOn)
                {
                    defaultVolume = 0f;
                }
            }
            slider.value = defaultVolume;
            toggle.isOn = isOn;
        }

        /// <summary>
        /// A saved 1 means on and any other saved int means off. def is used only when the key is
        /// absent.
        /// </summary>
        private static void PreSetupToggle(Toggle toggle, bool def, string key)
        {
            if (SaveManager.HasKey(key))
            {
                def = SaveManager.GetInt(key, 0) == 1;
            }
            toggle.isOn = def;
        }

        /// <summary>
        /// Runs once from Awake before any listener exists, so none of these writes saves anything
        /// or changes audio, language or the screen. Of these settings, only targetFrameRate is
        /// applied directly.
        /// </summary>
        void PreSetup()
        {
            ChangeDropdownsTranslations();

            // The save holds a language value constant, not the dropdown index. This switch maps
            // it to an index, and any unknown value falls back to English.
            int lang = SettingsConstants.DefaultLanguage;
            if (SaveManager.HasKey(SettingsConstants.LanguageKey))
            {
                lang = SaveManager.GetInt(SettingsConstants.LanguageKey, 0);
            }
            switch (lang)
            {
                case SettingsConstants.EnglishValue:
                    _languageDropdown.value = SettingsConstants.English;
                    break;
                case SettingsConstants.GermanValue:
                    _languageDropdown.value = SettingsConstants.German;
                    break;
                case SettingsConstants.SimplifiedChineseValue:
                    _languageDropdown.value = SettingsConstants.SimplifiedChinese;
                    break;
                case SettingsConstants.FrenchValue:
                    _languageDropdown.value = SettingsConstants.French;
                    break;
                case SettingsConstants.BrazilianPortugueseValue:
                    _languageDropdown.value = SettingsConstants.BrazilianPortuguese;
                    break;
                case SettingsConstants.RussianValue:
                    _languageDropdown.value = SettingsConstants.Russian;
                    break;
                case SettingsConstants.JapaneseValue:
                    _languageDropdown.value = SettingsConstants.Japanese;
                    break;
                case SettingsConstants.IcelandicValue:
                    _languageDropdown.value = SettingsConstants.Icelandic;
                    break;
                default:
                    _languageDropdown.value = SettingsConstants.English;
                    break;
            }

            // The skin entry comes from GameManager's current skin rather than from a saved key.
            // Any skin other than the three named ones shows the default entry.
            switch (Game.GameSkin)
            {
                case Types.GameSkin.Halloween:
                    _skinDropdown.value = SettingsConstants.HalloweenSkin;
                    break;
                
                case Types.GameSkin.Christmas:
                    _skinDropdown.value = SettingsConstants.ChristmasSkin;
                    break;
                
                case Types.GameSkin.Icelandic:
                    _skinDropdown.value = SettingsConstants.IcelandicSkin;
                    break;
                
                default:
                    _skinDropdown.value = SettingsConstants.DefaultSkin;
                    break;
            }

            PreSetupToggle(_enableTutorialToggle, true, SettingsConstants.TutorialKey);
            PreSetupToggle(_enableOnlineEmojisToggle, true, SettingsConstants.OnlineEmojisKey);
            PreSetupToggle(_clickOutsideWindowsToCloseThem, true, SettingsConstants.ClickOutsideWindowsToCloseThemKey);
            PreSetupToggle(_largeCursorToggle, false, SettingsConstants.LargeCursorKey);
            PreSetupVolume(_masterVolumeSlider, _masterVolumeToggle, SettingsConstants.MasterVolumeKey, SettingsConstants.MasterVolumeMutedKey, SettingsConstants.DefaultMasterVolume);
            PreSetupVolume(_musicVolumeSlider, _musicVolumeToggle, SettingsConstants.MusicVolumeKey, SettingsConstants.MusicVolumeMutedKey, SettingsConstants.DefaultVolume);
            PreSetupVolume(_ambienceVolumeSlider, _ambienceVolumeToggle, SettingsConstants.AmbienceVolumeKey, SettingsConstants.AmbienceVolumeMutedKey, SettingsConstants.DefaultVolume);
            PreSetupVolume(_sfxVolumeSlider, _sfxVolumeToggle, SettingsConstants.SfxVolumeKey, SettingsConstants.SfxVolumeMutedKey, SettingsConstants.DefaultVolume);

            // Uses the same rule as PreSetupToggle, where 1 means on, and defaults to on;
            // character animation below does the same.
            bool animateBuildings = true;
            if (SaveManager.HasKey(SettingsConstants.BuildingAnimationKey))
            {
                animateBuildings = SaveManager.GetInt(SettingsConstants.BuildingAnimationKey, 0) == 1;
            }
            _buildingAnimationToggle.isOn = animateBuildings;

            bool animateCharacters = true;
            if (SaveManager.HasKey(SettingsConstants.CharacterAnimationKey))
            {
                animateCharacters = SaveManager.GetInt(SettingsConstants.CharacterAnimationKey, 0) == 1;
            }
            _characterAnimationToggle.isOn = animateCharacters;

            // Both maximized and plain windowed map to the Windowed entry. Exclusive fullscreen,
            // the one remaining mode, falls to Fullscreen.
            switch (Screen.fullScreenMode)
            {
                case FullScreenMode.MaximizedWindow:
                case FullScreenMode.Windowed:
                    _screenDropdown.value = SettingsConstants.Windowed;
                    break;
                case FullScreenMode.FullScreenWindow:
                    _screenDropdown.value = SettingsConstants.FullscreenWindowed;
                    break;
                default:
                    _screenDropdown.value = SettingsConstants.Fullscreen;
                    break;
            }

            // The save holds the frame rate itself, not an index. A value matching none of the
            // four constants selects the 30 entry and also resets fps to Fps30Value, so
            // targetFrameRate matches what the dropdown shows.
            int fps = SettingsConstants.DefaultFps;
            if (SaveManager.HasKey(SettingsConstants.FpsValueKey))
            {
                fps = SaveManager.GetInt(SettingsConstants.FpsValueKey, 0);
            }
            switch (fps)
            {
                case SettingsConstants.Fps30Value:
                    _fpsDropdown.value = SettingsConstants.Fps30;
                    break;
                case SettingsConstants.Fps60Value:
                    _fpsDropdown.value = SettingsConstants.Fps60;
                    break;
                case SettingsConstants.Fps120Value:
                    _fpsDropdown.value = SettingsConstants.Fps120;
                    break;
                case SettingsConstants.Fps240Value:
                    _fpsDropdown.value = SettingsConstants.Fps240;
                    break;
                default:
                    _fpsDropdown.value = SettingsConstants.Fps30;
                    fps = SettingsConstants.Fps30Value;
                    break;
            }
            Application.targetFrameRate = fps;

            int lastWidth = 0;
            int lastHeight = 0;

            // Walks Screen.resolutions from last to first and skips an entry whose size equals the
            // one just added. Sizes repeated at several refresh rates therefore appear once when
            // they are adjacent. Example: 1280x720@60, 1920x1080@60 and 1920x1080@144 yield
            // 1920x1080, then 1280x720.
            for (int i = Screen.resolutions.Length - 1; i >= 0; i--)
            {
                Resolution res = Screen.resolutions[i];
                if (lastWidth != res.width || lastHeight != res.height)
                {
                    _availableMenuResolutions.Add(new Vector2Int(res.width, res.height));
                    lastWidth = res.width;
                    lastHeight = res.height;
                }
            }
            
            // Options are added in list order, so dropdown index i is
            // _availableMenuResolutions[i]. If the current screen size is not in the list, index 0
            // stays selected.
            _resolutionDropdown.ClearOptions();
            int currentResolutionIndex = 0;
            List<string> options = new List<string>(_availableMenuResolutions.Count);
            for (int i = 0; i < _availableMenuResolutions.Count; i++)
            {
                Vector2Int res = _availableMenuResolutions[i];
                options.Add(res.x + " x " + res.y);
                if (Screen.width == res.x && Screen.height == res.y)
                {
                    currentResolutionIndex = i;
                }
            }
            _resolutionDropdown.AddOptions(options);
            _resolutionDropdown.value = currentResolutionIndex;
        }

        /// <summary>
        /// Rebuilds the screen mode captions in the current language and renames the four skin
        /// entries in place. Called from PreSetup and after every language change.
        /// </summary>
        void ChangeDropdownsTranslations()
        {
            // The selected index is read before ClearOptions and put back with
            // SetValueWithoutNotify. This keeps the choice without calling OnResolutionChanged,
            // which would reapply the screen and start the countdown.
            List<string> options = new List<string>(3);
            options.Add(LocalizationManager.GetTermTranslation("k_ui_fullscreen"));
            options.Add(LocalizationManager.GetTermTranslation("k_ui_windowed_fullscreen"));
            options.Add(LocalizationManager.GetTermTranslation("k_ui_windowed"));
            int screenMode = _screenDropdown.value;
            _screenDropdown.ClearOptions();
            _screenDropdown.AddOptions(options);
            _screenDropdown.SetValueWithoutNotify(screenMode);

            // The skin dropdown must already hold entries at these four indexes, since only their
            // text changes here. RefreshShownValue then updates the caption for the selected
            // entry.
            _skinDropdown.options[SettingsConstants.DefaultSkin].text = LocalizationManager.GetTermTranslation("k_ui_default");
            _skinDropdown.options[SettingsConstants.HalloweenSkin].text = LocalizationManager.GetTermTranslation("k_ui_halloween");
            _skinDropdown.options[SettingsConstants.ChristmasSkin].text = LocalizationManager.GetTermTranslation("k_ui_christmas");
            _skinDropdown.options[SettingsConstants.IcelandicSkin].text = LocalizationManager.GetTermTranslation("k_ui_icelandic");
            _skinDropdown.RefreshShownValue();
        }

        /// <summary>
        /// Maps the dropdown index to a saved language value and to the name given to
        /// LocalizationManager, falling back to English for an unknown index. The dropdown texts
        /// are then rebuilt in the new language.
        /// </summary>
        void OnLanguageChanged()
        {
            int language = _languageDropdown.value;
            int languageSave;

            switch (language)
            {
                case SettingsConstants.English:
                    languageSave = SettingsConstants.EnglishValue;
                    LocalizationManager.CurrentLanguage = "English";
                    break;

                case SettingsConstants.German:
                    languageSave = SettingsConstants.GermanValue;
                    LocalizationManager.CurrentLanguage = "German";
                    break;

                case SettingsConstants.SimplifiedChinese:
                    languageSave = SettingsConstants.SimplifiedChineseValue;
                    LocalizationManager.CurrentLanguage = "Simplified Chinese";
                    break;

                case SettingsConstants.French:
                    languageSave = SettingsConstants.FrenchValue;
                    LocalizationManager.CurrentLanguage = "French";
                    break;

                case SettingsConstants.BrazilianPortuguese:
                    languageSave = SettingsConstants.BrazilianPortugueseValue;
                    LocalizationManager.CurrentLanguage = "Portuguese Brazil";
                    break;

                case SettingsConstants.Russian:
                    languageSave = SettingsConstants.RussianValue;
                    LocalizationManager.CurrentLanguage = "Russian";
                    break;

                case SettingsConstants.Japanese:
                    languageSave = SettingsConstants.JapaneseValue;
                    LocalizationManager.CurrentLanguage = "Japanese";
                    break;

                case SettingsConstants.Icelandic:
                    languageSave = SettingsConstants.IcelandicValue;
                    LocalizationManager.CurrentLanguage = "Icelandic";
                    break;

                default:
                    languageSave = SettingsConstants.EnglishValue;
                    LocalizationManager.CurrentLanguage = "English";
                    break;
            }

            SaveManager.SetInt(SettingsConstants.LanguageKey, languageSave);
            
            ChangeDropdownsTranslations();
        }

        /// <summary>
        /// Unlike the language, the skin is saved as the raw dropdown index. The enum passed to
        /// GameManager is mapped separately, and any unknown index becomes Default.
        /// </summary>
        void OnSkinChanged()
        {
            int skin = _skinDropdown.value;
            Types.GameSkin skinSave;

            switch (skin)
            {
                case SettingsConstants.HalloweenSkin:
                    skinSave = Types.GameSkin.Halloween;
                    break;
                
                case SettingsConstants.ChristmasSkin:
                    skinSave = Types.GameSkin.Christmas;
                    break;
                
                case SettingsConstants.IcelandicSkin:
                    skinSave = Types.GameSkin.Icelandic;
                    break;
                
                default:
                    skinSave = Types.GameSkin.Default;
                    break;
            }
            
            // Applies only in the scene named "Main - 2D". There, if the open building menu is of
            // type FastFood, it is cast to Cluckers and its Icelandic mode is turned on only for
            // the Icelandic skin.
            if (SceneManager.GetActiveScene().name == "Main - 2D")
            {
                GameObject level = GameObject.FindGameObjectWithTag("Level");
                Level.LevelManager _levelManager = level.GetComponent<Level.LevelManager>();
                
                if (Game.LevelManager.BuildingManager.CurrentOpenBuildingMenu != null && Game.LevelManager.BuildingManager.CurrentOpenBuildingMenu.Type == Types.BuildingType.FastFood)
                {
                    ((Buildings.Cluckers)Game.LevelManager.BuildingManager.CurrentOpenBuildingMenu).ToggleIcelandicMode(skin == SettingsConstants.IcelandicSkin);
                }
            }
            
            SaveManager.SetInt(SettingsConstants.GameSkinKey, skin);
            Game.ChangeGameSkin(skinSave);
        }

        /// <summary>
        /// Saves 1 or 0 and mirrors the value into Settings.CurrentSettings.Instance; the emoji and
        /// click-outside handlers below follow the same pattern.
        /// </summary>
        void OnTutorialToggleChanged()
        {
            bool isOn = _enableTutorialToggle.isOn;
            SaveManager.SetInt(SettingsConstants.TutorialKey, isOn ? 1 : 0);
            Settings.CurrentSettings.Instance.EnableTutorial = isOn;
        }

        void OnOnlineEmojisChanged()
        {
            bool isOn = _enableOnlineEmojisToggle.isOn;
            SaveManager.SetInt(SettingsConstants.OnlineEmojisKey, isOn ? 1 : 0);
            Settings.CurrentSettings.Instance.EnabledOnlineEmojis = isOn;
        }

        void OnClickOutsideWindowsToCloseThemChanged()
        {
            bool isOn = _clickOutsideWindowsToCloseThem.isOn;
            SaveManager.SetInt(SettingsConstants.ClickOutsideWindowsToCloseThemKey, isOn ? 1 : 0);
            Settings.CurrentSettings.Instance.EnableClickOutsideWindowsToCloseThem = isOn;
        }

        /// <summary>
        /// Runs for either dropdown. Screen.SetResolution takes effect at the end of the frame, so
        /// the size and mode captured here are still the old ones.
        /// </summary>
        void OnResolutionChanged()
        {
            _oldResolution = new Vector2Int(Screen.width, Screen.height);
            _oldFullScreenMode = Screen.fullScreenMode;

            // Windowed and FullscreenWindowed map directly, and any other index gives exclusive
            // fullscreen.
            FullScreenMode screen = _screenDropdown.value switch
            {
                SettingsConstants.Windowed => FullScreenMode.Windowed,
                SettingsConstants.FullscreenWindowed => FullScreenMode.FullScreenWindow,
                _ => FullScreenMode.ExclusiveFullScreen
            };
            Vector2Int res = _availableMenuResolutions[_resolutionDropdown.value];
            Screen.SetResolution(res.x, res.y, screen);
            
            // A write made by CancelResolutionChange ends up here. The old setting is applied, the
            // flag is cleared, and no new countdown starts.
            if (_cancelingResolutionChange)
            {
                _cancelingResolutionChange = false;
                return;
            }
            
            // Any other change gets the confirmation countdown, and the handle is kept so OK or
            // Cancel can stop it.
            _resolutionChangeCoroutine = StartCoroutine(ShowResolutionConfirmationPanel());
        }

        /// <summary>
        /// Shows the panel at 30 and focuses No once the frame ends. It then shows 29, 28 and so on
        /// down to 0, one second apart. Reaching 0 calls CancelResolutionChange, so 30 seconds
        /// without an answer reverts the change.
        /// </summary>
        private IEnumerator ShowResolutionConfirmationPanel()
        {
            int countdown = 30;
            _resolutionConfirmationPanel.SetActive(true);
            _rcpCounter.text = countdown.ToString();
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(_rcpNoButton.gameObject);
            
            while (countdown > 0)
            {
                yield return new WaitForSeconds(1f);
                _rcpCounter.text = (--countdown).ToString();
            }
            
            CancelResolutionChange();
        }

        /// <summary>
        /// Accepting keeps the setting already applied. The countdown stops, the panel hides and
        /// focus returns to the resolution dropdown.
        /// </summary>
        private void OkResolutionChange()
        {
            if (_resolutionChangeCoroutine != null)
            {
                StopCoroutine(_resolutionChangeCoroutine);
            }
            _resolutionConfirmationPanel.SetActive(false);
            _resolutionChangeCoroutine = null;
            EventSystem.current.SetSelectedGameObject(_resolutionDropdown.gameObject);
        }
        
        /// <summary>
        /// Stops the countdown, then restores whichever of mode or size differs from the captured
        /// values, checking mode first. Writing a dropdown fires OnResolutionChanged, which applies
        /// the old value and, seeing the flag, opens no new confirmation.
        /// </summary>
        private void CancelResolutionChange()
        {
            if (_resolutionChangeCoroutine != null)
            {
                StopCoroutine(_resolutionChangeCoroutine);
            }
            _resolutionConfirmationPanel.SetActive(false);
            _resolutionChangeCoroutine = null;
            _cancelingResolutionChange = true;

            // All four FullScreenMode values are covered. Focus returns to the screen dropdown
            // afterwards.
            if (_oldFullScreenMode != Screen.fullScreenMode)
            {
                switch (_oldFullScreenMode)
                {
                    case FullScreenMode.ExclusiveFullScreen:
                        _screenDropdown.value = SettingsConstants.Fullscreen;
                        break;
                    
                    case FullScreenMode.FullScreenWindow:
                        _screenDropdown.value = SettingsConstants.FullscreenWindowed;
                        break;
                    
                    case FullScreenMode.MaximizedWindow:
                    case FullScreenMode.Windowed:
                        _screenDropdown.value = SettingsConstants.Windowed;
                        break;
                    
                }
                EventSystem.current.SetSelectedGameObject(_screenDropdown.gameObject);
            }
            else if (_oldResolution.x != Screen.width || _oldResolution.y != Screen.height)
            {
                // Looks for the old size in the list, since its position is also its dropdown
                // index.
                for (int i = 0; i < _availableMenuResolutions.Count; i++)
                {
                    Vector2Int res = _availableMenuResolutions[i];
                    UnityEngine.Debug.Log($"{_oldResolution.x} {_oldResolution.y}");
                    if (res.x == _oldResolution.x && res.y == _oldResolution.y)
                    {
                        _resolutionDropdown.value = i;
                        break;
                    }
                }
                EventSystem.current.SetSelectedGameObject(_resolutionDropdown.gameObject);
            }
            // Cleared here too when no dropdown changed (nothing to restore, or the old size is not
            // listed), so the next change asks again.
            _cancelingResolutionChange = false;
        }

        /// <summary>
        /// Maps the dropdown index to a frame rate, with Fps30Value for an unknown index, and
        /// applies it as targetFrameRate. It saves the rate itself, which PreSetup maps back to an
        /// index.
        /// </summary>
        void OnFpsChanged()
        {
            int fps = _fpsDropdown.value;
            fps = fps switch
            {
                SettingsConstants.Fps30 => SettingsConstants.Fps30Value,
                SettingsConstants.Fps60 => SettingsConstants.Fps60Value,
                SettingsConstants.Fps120 => SettingsConstants.Fps120Value,
                SettingsConstants.Fps240 => SettingsConstants.Fps240Value,
                _ => SettingsConstants.Fps30Value
            };
            
            Application.targetFrameRate = fps;
            
            SaveManager.SetInt(SettingsConstants.FpsValueKey, fps);
        }

        /// <summary>
        /// Only saves the choice; no cursor change is made here.
        /// </summary>
        void OnLargeCursorToggleChanged()
        {
            bool isOn = _largeCursorToggle.isOn;
            SaveManager.SetInt(SettingsConstants.LargeCursorKey, isOn ? 1 : 0);
        }

        void OnCharacterAnimationToggleChanged()
        {
            bool isOn = _characterAnimationToggle.isOn;
            SaveManager.SetInt(SettingsConstants.CharacterAnimationKey, isOn ? 1 : 0);
            Settings.CurrentSettings.Instance.EnableCharacterAnimations = isOn;
        }

        void OnBuildingAnimationToggleChanged()
        {
            bool isOn = _buildingAnimationToggle.isOn;
            SaveManager.SetInt(SettingsConstants.BuildingAnimationKey, isOn ? 1 : 0);
            Settings.CurrentSettings.Instance.EnableBuildingAnimations = isOn;
        }

        /// <summary>
        /// Reapplies the per-channel mutes from the toggles after everything has been unmuted, so a
        /// channel muted on its own stays muted. Music is one playlist, ambience is two playlists
        /// and SFX is a bus.
        /// </summary>
        void CheckTogglers()
        {
            if (_musicVolumeToggle.isOn)
            {
                MasterAudio.MutePlaylist("Playlist Music");
            }
            else
            {
                MasterAudio.UnmutePlaylist("Playlist Music");
            }
            
            if (_ambienceVolumeToggle.isOn)
            {
                MasterAudio.MutePlaylist("Playlist Ambience Inside");
                MasterAudio.MutePlaylist("Playlist Ambience Outside");
            }
            else
            {
                MasterAudio.UnmutePlaylist("Playlist Ambience Inside");
                MasterAudio.UnmutePlaylist("Playlist Ambience Outside");
            }

            if (_sfxVolumeToggle.isOn)
            {
                MasterAudio.MuteBus("SFX");
            }
            else
            {
                MasterAudio.UnmuteBus("SFX", true);
            }
        }

        /// <summary>
        /// When the player clicks it, muting silences everything and drops the slider to 0 while
        /// the saved volume stays. Unmuting restores the saved or default volume into the slider
        /// and reapplies the channel mutes. When reached from OnMasterVolumeChanged after a drag
        /// while muted, it only unmutes and leaves the slider where the player put it.
        /// </summary>
        void OnMasterToggleChanged()
        {
            bool mute = _masterVolumeToggle.isOn;
            // Set before any slider assignment below, so the slider change that follows is ignored
            // and does not save 0 under "4". The fiddling path assigns none, so it sets nothing.
            _justPressedMasterMute = !_fiddlingWithMasterVolumeWhenMuted;
            if (_fiddlingWithMasterVolumeWhenMuted)
            {
                _fiddlingWithMasterVolumeWhenMuted = false;
                MasterAudio.UnmuteEverything();
                CheckTogglers();
            }
            else
            {
                // Example: slider at 0.8, player clicks mute. The slider is set to 0, the slider
                // handler consumes the flag and returns, so 0.8 stays saved and the muted key
                // becomes 1. A second click writes 0.8 back to the slider, and that write is
                // consumed the same way.
                if (mute)
                {
                    MasterAudio.MuteEverything();
                    _masterVolumeSlider.value = 0f;
                }
                else
                {
                    MasterAudio.UnmuteEverything();
                    CheckTogglers();

                    if (SaveManager.HasKey(SettingsConstants.MasterVolumeKey))
                    {
                        _masterVolumeSlider.value = SaveManager.GetFloat(SettingsConstants.MasterVolumeKey, 0f);
                    }
                    else
                    {
                        _masterVolumeSlider.value = SettingsConstants.DefaultMasterVolume;
                    }
                }
            }

            SaveManager.SetInt(SettingsConstants.MasterVolumeMutedKey, mute ? 1 : 0);
        }

        /// <summary>
        /// Follows the master toggle's two paths, for the music playlist. Unmuting touches the
        /// playlist only while master is not muted, so a master mute stays in force.
        /// </summary>
        void OnMusicToggleChanged()
        {
            bool mute = _musicVolumeToggle.isOn;
            _justPressedMusicMute = !_fiddlingWithMusicVolumeWhenMuted;
            if (_fiddlingWithMusicVolumeWhenMuted)
            {
                _fiddlingWithMusicVolumeWhenMuted = false;
                if (!_masterVolumeToggle.isOn)
                {
                    MasterAudio.UnmutePlaylist("Playlist Music");
                }
            }
            else
            {
                if (mute)
                {
                    MasterAudio.MutePlaylist("Playlist Music");
                    _musicVolumeSlider.value = 0f;
                }
                else
                {
                    if (!_masterVolumeToggle.isOn )
                    {
                        MasterAudio.UnmutePlaylist("Playlist Music");
                    }

                    if (SaveManager.HasKey(SettingsConstants.MusicVolumeKey))
                    {
                        _musicVolumeSlider.value = SaveManager.GetFloat(SettingsConstants.MusicVolumeKey, 0f);
                    }
                    else
                    {
                        _musicVolumeSlider.value = SettingsConstants.DefaultVolume;
                    }
                }
            }

            SaveManager.SetInt(SettingsConstants.MusicVolumeMutedKey, mute ? 1 : 0);
        }

        /// <summary>
        /// Same as the music toggle, applied to both ambience playlists together.
        /// </summary>
        void OnAmbienceToggleChanged()
        {
            bool mute = _ambienceVolumeToggle.isOn;
            _justPressedAmbienceMute = !_fiddlingWithAmbienceVolumeWhenMuted;
            if (_fiddlingWithAmbienceVolumeWhenMuted)
            {
                _fiddlingWithAmbienceVolumeWhenMuted = false;
                if (!_masterVolumeToggle.isOn)
                {
                    MasterAudio.UnmutePlaylist("Playlist Ambience Inside");
                    MasterAudio.UnmutePlaylist("Playlist Ambience Outside");
                }
            }
            else
            {
                if (mute)
                {
                    MasterAudio.MutePlaylist("Playlist Ambience Inside");
                    MasterAudio.MutePlaylist("Playlist Ambience Outside");
                    _ambienceVolumeSlider.value = 0f;
                }
                else
                {
                    if (!_masterVolumeToggle.isOn )
                    {
                        MasterAudio.UnmutePlaylist("Playlist Ambience Inside");
                        MasterAudio.UnmutePlaylist("Playlist Ambience Outside");
                    }

                    if (SaveManager.HasKey(SettingsConstants.AmbienceVolumeKey))
                    {
                        _ambienceVolumeSlider.value = SaveManager.GetFloat(SettingsConstants.AmbienceVolumeKey, 0f);
                    }
                    else
                    {
                        _ambienceVolumeSlider.value = SettingsConstants.DefaultVolume;
                    }
                }
            }

            SaveManager.SetInt(SettingsConstants.AmbienceVolumeMutedKey, mute ? 1 : 0);
        }

        /// <summary>
        /// Same as the music toggle, applied to the SFX bus.
        /// </summary>
        void OnSfxToggleChanged()
        {
            bool mute = _sfxVolumeToggle.isOn;
            _justPressedSfxMute = !_fiddlingWithSfxVolumeWhenMuted;
            if (_fiddlingWithSfxVolumeWhenMuted)
            {
                _fiddlingWithSfxVolumeWhenMuted = false;
                if (!_masterVolumeToggle.isOn)
                {
                    MasterAudio.UnmuteBus("SFX", true);
                }
            }
            else
            {
                if (mute)
                {
                    MasterAudio.MuteBus("SFX");
                    _sfxVolumeSlider.value = 0f;
                }
                else
                {
                    if (!_masterVolumeToggle.isOn)
                    {
                        MasterAudio.UnmuteBus("SFX", true);
                    }

                    if (SaveManager.HasKey(SettingsConstants.SfxVolumeKey))
                    {
                        _sfxVolumeSlider.value = SaveManager.GetFloat(SettingsConstants.SfxVolumeKey, 0f);
                    }
                    else
                    {
                        _sfxVolumeSlider.value = SettingsConstants.DefaultVolume;
                    }
                }
            }

            SaveManager.SetInt(SettingsConstants.SfxVolumeMutedKey, mute ? 1 : 0);
        }

        /// <summary>
        /// Skips one event right after a mute toggle has written the slider. Moving the slider
        /// while muted first unmutes through the toggle. The master value then goes to
        /// MasterVolumeLevel and PlaylistMasterVolume, and the channel volumes are reapplied with
        /// zero fade time.
        /// </summary>
        void OnMasterVolumeChanged()
        {
            if (_justPressedMasterMute)
            {
                _justPressedMasterMute = false;
                return;
            }
            
            if (_masterVolumeToggle.isOn)
            {
                _fiddlingWithMasterVolumeWhenMuted = true;
                _masterVolumeToggle.isOn = false;
            }
            
            float musicVolume = _musicVolumeSlider.value;
            float ambienceVolume = _ambienceVolumeSlider.value;
            float sfxVolume = _sfxVolumeSlider.value;
            float masterVolume = _masterVolumeSlider.value;

            // A muted channel's slider shows 0, so its saved volume, or DefaultVolume, is used
            // instead. This keeps the playlist or bus at its real level for when it is unmuted.
            if (_musicVolumeToggle.isOn)
            {
                musicVolume = SaveManager.GetFloat(SettingsConstants.MusicVolumeKey, SettingsConstants.DefaultVolume);
            }

            if (_ambienceVolumeToggle.isOn)
            {
                ambienceVolume = SaveManager.GetFloat(SettingsConstants.AmbienceVolumeKey, SettingsConstants.DefaultVolume);
            }

            if (_sfxVolumeToggle.isOn)
            {
                sfxVolume = SaveManager.GetFloat(SettingsConstants.SfxVolumeKey, SettingsConstants.DefaultVolume);
            }
            
            MasterAudio.FadeBusToVolume("SFX", sfxVolume, 0.0f);
            MasterAudio.FadePlaylistToVolume("Playlist Music", musicVolume, 0.0f);
            MasterAudio.FadePlaylistToVolume("Playlist Ambience Inside", ambienceVolume, 0.0f);
            MasterAudio.FadePlaylistToVolume("Playlist Ambience Outside", ambienceVolume, 0.0f);
            MasterAudio.MasterVolumeLevel = masterVolume;
            MasterAudio.PlaylistMasterVolume = masterVolume;
            SaveManager.SetFloat(SettingsConstants.MasterVolumeKey, masterVolume);
            Settings.CurrentSettings.CurrentMasterVolume = masterVolume;
        }

        /// <summary>
        /// Same pattern as the master slider. It skips a write made by the toggle and unmutes on a
        /// drag while muted, then applies the volume instantly, saves it and mirrors it into
        /// Settings.CurrentSettings.
        /// </summary>
        void OnMusicVolumeChanged()
        {
            if (_justPressedMusicMute)
            {
                _justPressedMusicMute = false;
                return;
            }
            
            if (_musicVolumeToggle.isOn)
            {
                _fiddlingWithMusicVolumeWhenMuted = true;
                _musicVolumeToggle.isOn = false;
            }
            
            float volume = _musicVolumeSlider.value;

            MasterAudio.FadePlaylistToVolume("Playlist Music", volume, 0.0f);
            SaveManager.SetFloat(SettingsConstants.MusicVolumeKey, volume);
            Settings.CurrentSettings.CurrentMusicVolume = volume;
        }

        /// <summary>
        /// Same as the music slider; the one value feeds both ambience playlists.
        /// </summary>
        void OnAmbienceVolumeChanged()
        {
            if (_justPressedAmbienceMute)
            {
                _justPressedAmbienceMute = false;
                return;
            }
            
            if (_ambienceVolumeToggle.isOn)
            {
                _fiddlingWithAmbienceVolumeWhenMuted = true;
                _ambienceVolumeToggle.isOn = false;
            }
            
            float volume = _ambienceVolumeSlider.value;

            MasterAudio.FadePlaylistToVolume("Playlist Ambience Inside", volume, 0.0f);
            MasterAudio.FadePlaylistToVolume("Playlist Ambience Outside", volume, 0.0f);
            SaveManager.SetFloat(SettingsConstants.AmbienceVolumeKey, volume);
            Settings.CurrentSettings.CurrentAmbienceVolume = volume;
        }

        /// <summary>
        /// Same as the music slider, applied to the SFX bus.
        /// </summary>
        void OnSfxVolumeChanged()
        {
            if (_justPressedSfxMute)
            {
                _justPressedSfxMute = false;
                return;
            }
            
            if (_sfxVolumeToggle.isOn)
            {
                _fiddlingWithSfxVolumeWhenMuted = true;
                _sfxVolumeToggle.isOn = false;
            }
            
            float volume = _sfxVolumeSlider.value;

            MasterAudio.FadeBusToVolume("SFX", volume, 0.0f);
            SaveManager.SetFloat(SettingsConstants.SfxVolumeKey, volume);
            Settings.CurrentSettings.CurrentSfxVolume = volume;
        }

        /// <summary>
        /// Logs the volume and mute state of the music playlist and both ambience playlists, plus
        /// MasterAudio.MasterVolumeLevel. InstanceByName is asked to raise an error when a playlist
        /// cannot be found.
        /// </summary>
        void PrintSoundState()
        {
            float masterV = _masterVolumeSlider.value;
            float musicV = _musicVolumeSlider.value;
            float ambienceV = _ambienceVolumeSlider.value;
            float sfxV = _sfxVolumeSlider.value;
            bool masterOn = _masterVolumeToggle.isOn;
            bool musicOn = _musicVolumeToggle.isOn;
            bool ambienceOn = _ambienceVolumeToggle.isOn;
            bool sfxOn = _sfxVolumeToggle.isOn;
            PlaylistController music = PlaylistController.InstanceByName("Playlist Music", throwErrorOnFail: true);
            PlaylistController amb1 = PlaylistController.InstanceByName("Playlist Ambience Inside", throwErrorOnFail: true);
            PlaylistController amb2 = PlaylistController.InstanceByName("Playlist Ambience Outside", throwErrorOnFail: true);
            float mv = music.PlaylistVolume;
            float a1 = amb1.PlaylistVolume;
            float a2 = amb2.PlaylistVolume;
            float sv = MasterAudio.MasterVolumeLevel;

            bool mm = music.isMuted;
            bool m1 = amb1.isMuted;
            bool m2 = amb2.isMuted;
            
            Debug.Log($"Music Volume: {mv}");
            Debug.Log($"Amb1 Volume: {a1}");
            Debug.Log($"Amb2 Volume: {a2}");
            Debug.Log($"sfx Volume: {sv}");
            Debug.Log($"Music Muted: {mm}");
            Debug.Log($"Amb1 Muted: {m1}");
            Debug.Log($"Amb2 Muted: {m2}");
        }
    }
}
