/*
 * Groups the settings menu's option constants. Screen mode, frame rate, quality, language and skin
 * each have small consecutive indexes starting at zero. All of them except skin also have a
 * separate set of Value codes, spaced by hundreds except for frame rates, whose codes equal frames
 * per second. The file also holds the defaults, language display names and string keys.
 */
namespace Menus
{
	public static class SettingsConstants
	{
		public const int Fullscreen = 0;
		public const int FullscreenWindowed = 1;
		public const int Windowed = 2;

		public const int Fps30 = 0;
		public const int Fps60 = 1;
		public const int Fps120 = 2;
		public const int Fps240 = 3;

		public const int LowQuality = 0;
		public const int HighQuality = 1;

		public const int English = 0;
		public const int German = 1;
		public const int SimplifiedChinese = 2;
		public const int French = 3;
		public const int BrazilianPortuguese = 4;
		public const int Russian = 5;
		public const int Japanese = 6;
		public const int Icelandic = 7;

		/// <summary>
		/// Skin indexes have no matching Value codes, unlike the groups above; they line up with
		/// the GameSkin enum values 0 to 3.
		/// </summary>
		public const int DefaultSkin = 0;
		public const int HalloweenSkin = 1;
		public const int ChristmasSkin = 2;
		public const int IcelandicSkin = 3;

		/// <summary>
		/// Screen Value codes are ordered differently from the indexes above: FullscreenWindowed is
		/// index 1 but code 300, and Windowed is index 2 but code 200.
		/// </summary>
		public const int FullScreenValue = 100;
		public const int WindowedValue = 200;
		public const int FullScreenWindowedValue = 300;

		public const int Fps30Value = 30;
		public const int Fps60Value = 60;
		public const int Fps120Value = 120;
		public const int Fps240Value = 240;

		public const int LowQualityValue = 100;
		public const int HighQualityValue = 200;

		/// <summary>
		/// Each language code is its index plus one, times 100; for example, Russian index 5 gives
		/// 600 and Icelandic index 7 gives 800.
		/// </summary>
		public const int EnglishValue = 100;
		public const int GermanValue = 200;
		public const int SimplifiedChineseValue = 300;
		public const int FrenchValue = 400;
		public const int BrazilianPortugueseValue = 500;
		public const int RussianValue = 600;
		public const int JapaneseValue = 700;
		public const int IcelandicValue = 800;

		public const bool DefaultVolumeToggle = false;
		public const float DefaultMasterVolume = 1;
		public const float DefaultVolume = .8f;
		/// <summary>
		/// DefaultFps is a frame rate equal to Fps60Value, not the index Fps60 (1), and the other
		/// int defaults below likewise use Value codes rather than indexes.
		/// </summary>
		public const int DefaultFps = 60;
		public const int DefaultScreen = FullScreenValue;
		public const bool DefaultCharacterAnimation = true;
		public const bool DefaultBuildingAnimation = true;
		public const int DefaultGraphicsQuality = HighQualityValue;
		public const bool DefaultTutorial = true;
		public const bool DefaultOnlineEmojis = true;
		public const int DefaultLanguage = EnglishValue;
		public const bool DefaultClickOutsideWindowsCloseThem = true;

		/// <summary>
		/// Display names for each language; the Brazilian Portuguese entry is spelled "Portuguese
		/// Brazil".
		/// </summary>
		public const string EnglishName = "English";
		public const string IcelandicName = "Icelandic";
		public const string GermanName = "German";
		public const string SimplifiedChineseName = "Simplified Chinese";
		public const string FrenchName = "French";
		public const string BrazilianPortugueseName = "Portuguese Brazil";
		public const string RussianName = "Russian";
		public const string JapaneseName = "Japanese";

		/// <summary>
		/// The first two keys are descriptive strings, and the rest are the numeric strings "0" to
		/// "17"; every key here is distinct.
		/// </summary>
		public const string GameSkinKey = "GameSkinKey";
		public const string HasSetLanguageFirstTime = "LanguageSetForTheFirstTime";
		public const string MasterVolumeMutedKey = "0";
		public const string MusicVolumeMutedKey = "1";
		public const string AmbienceVolumeMutedKey = "2";
		public const string SfxVolumeMutedKey = "3";
		public const string MasterVolumeKey = "4";
		public const string MusicVolumeKey = "5";
		public const string AmbienceVolumeKey = "6";
		public const string SfxVolumeKey = "7";
		public const string FpsValueKey = "8";
		public const string ScreenStateKey = "9";
		public const string GraphicsQualityKey = "10";
		public const string CharacterAnimationKey = "11";
		public const string BuildingAnimationKey = "12";
		public const string TutorialKey = "13";
		public const string LanguageKey = "14";
		public const string LargeCursorKey = "15";
		public const string OnlineEmojisKey = "16";
		public const string ClickOutsideWindowsToCloseThemKey = "17";
	}
}
