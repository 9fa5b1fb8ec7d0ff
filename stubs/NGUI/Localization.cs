// Stand-in for NGUI (third-party Unity UI asset): Localization, the chosen language (kept in PlayerPrefs as NGUI does); the project ships no localization table, so no language is known.
using UnityEngine;

public static class Localization
{
    public static string[] knownLanguages;

    public static string language
    {
        get { return PlayerPrefs.GetString("Language", "English"); }
        set { PlayerPrefs.SetString("Language", value); }
    }
}
