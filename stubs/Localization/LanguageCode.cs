// Stand-in for the localization plug-in: the language codes, one per language of the game's menu.

/// <summary>
/// The six languages of the menu, in the menu's order. The game stores a code as its int value
/// (PlayerPrefs "LanguageCode"), so RU is 0, EN 1, DE 2, FR 3, IT 4, ES 5. Each code names its
/// table file, Resources/Languages/&lt;CODE&gt;.txt.
/// </summary>
public enum LanguageCode
{
    RU,
    EN,
    DE,
    FR,
    IT,
    ES
}
