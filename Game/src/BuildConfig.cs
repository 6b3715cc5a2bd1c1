using UnityEngine;

/// <summary>
/// One build's constants. The default build is the standard edition with no survey, no promotion
/// (EvneNor) and no gold profiles; the compilation symbols CE, SURVEY, ENABLE_GOLD and
/// ENABLE_EVNENOR each switch one variant on.
/// </summary>
public static class BuildConfig
{
#if ENABLE_GOLD && ENABLE_EVNENOR
#error ENABLE_GOLD and ENABLE_EVNENOR can't be on together: a gold profile's debug purchase would pass the purchase check.
#endif

	public const string BUILD_VERSION = "1.0";

	// Collector's edition: extras, the guide and the CE level menu.
#if CE
	public const bool CE = true;
#else
	public const bool CE = false;
#endif

	// Survey (demo) build: regions a and b up to level b04, the first cutscenes, paywall on quit.
#if SURVEY
	public const bool SURVEY = true;
#else
	public const bool SURVEY = false;
#endif

	// Promotion SDK: promo buttons, paywall and rating prompts.
#if ENABLE_EVNENOR
	public const bool ENABLE_EVNENOR = true;
#else
	public const bool ENABLE_EVNENOR = false;
#endif

	// A string, as SaveManager compares it with "true" (or the build token "@true@"): profiles named
	// gold or silver get the QA tools.
#if ENABLE_GOLD
	public const string ENABLE_GOLD = "true";
#else
	public const string ENABLE_GOLD = "false";
#endif

	// The guide is a CE feature: MenuButton reads the guide menu that IngameMenu only makes in CE.
	public const bool ENABLE_GUIDE = CE;

	// A desktop build has no platform sign-in; trophies are kept in the profile.
	public const bool ENABLE_SOCIAL_FEATURES = false;
	public const bool ENABLE_TROPHIES = true;

	// LangManager uses CUSTOM_BUILD_LANG only when CUSTOM_BUILD is "&true&".
	public const string CUSTOM_BUILD = "false";
	public const SystemLanguage CUSTOM_BUILD_LANG = SystemLanguage.English;
}
