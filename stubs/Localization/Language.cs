// Stand-in for the localization plug-in: the Language lookup over one plain table per language.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Looks strings up by key in the current language's table.
///
/// Tables: one UTF-8 text file per language, &lt;AppContext.BaseDirectory&gt;/Resources/Languages/&lt;CODE&gt;.txt
/// (CODE as in LanguageCode, e.g. EN.txt). One entry per line, <c>KEY=value</c>: the key is the
/// text before the first '=' (trimmed), the value everything after it. In a value, <c>\n</c>
/// stands for a line break and <c>\\</c> for a backslash. Blank lines and lines starting with '#'
/// are skipped; a later entry for the same key replaces an earlier one.
///
/// The current language is chosen on first use: the system language, until SwitchLanguage names
/// another. The table of the current language is read on first lookup. A key the table lacks
/// gives the key itself.
/// </summary>
public static class Language
{
    private static bool _hasLanguage;
    private static LanguageCode _current;
    private static Dictionary<string, string> _table;

    /// <summary>The folder the tables are read from.</summary>
    internal static string TablesDirectory
    {
        get
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", "Languages");
        }
    }

    /// <summary>The path of one language's table.</summary>
    internal static string TablePath(LanguageCode code)
    {
        return Path.Combine(TablesDirectory, code.ToString() + ".txt");
    }

    /// <summary>
    /// The value of key in the current language; the key itself when the table has no entry
    /// for it (null for null).
    /// </summary>
    public static string Get(string key)
    {
        if (key == null)
        {
            return null;
        }
        EnsureTable();
        string value;
        if (_table.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }

    /// <summary>The current language: the system language until SwitchLanguage is called.</summary>
    public static LanguageCode CurrentLanguage()
    {
        if (!_hasLanguage)
        {
            _current = GetSystemLanguage();
            _hasLanguage = true;
        }
        return _current;
    }

    /// <summary>
    /// The language of the process's UI culture (ru, en, de, fr, it, es by two-letter name),
    /// EN for every other culture.
    /// </summary>
    public static LanguageCode GetSystemLanguage()
    {
        string name = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        switch (name)
        {
            case "ru":
                return LanguageCode.RU;
            case "de":
                return LanguageCode.DE;
            case "fr":
                return LanguageCode.FR;
            case "it":
                return LanguageCode.IT;
            case "es":
                return LanguageCode.ES;
            default:
                return LanguageCode.EN;
        }
    }

    /// <summary>
    /// Makes code the current language, reads its table and calls LocalizeAsset on every
    /// LocalizedAsset of the active objects.
    /// </summary>
    public static void SwitchLanguage(LanguageCode code)
    {
        _current = code;
        _hasLanguage = true;
        _table = LoadTable(code);

        UnityEngine.Object[] assets = UnityEngine.Object.FindObjectsOfType(typeof(LocalizedAsset));
        for (int i = 0; i < assets.Length; i++)
        {
            LocalizedAsset asset = assets[i] as LocalizedAsset;
            // An earlier LocalizeAsset may have destroyed it.
            if (asset != null)
            {
                asset.LocalizeAsset();
            }
        }
    }

    /// <summary>Forgets the current language and its table, as at program start.</summary>
    internal static void Reset()
    {
        _hasLanguage = false;
        _current = default(LanguageCode);
        _table = null;
    }

    /// <summary>Reads the current language's table if it is not loaded yet.</summary>
    private static void EnsureTable()
    {
        if (_table == null)
        {
            _table = LoadTable(CurrentLanguage());
        }
    }

    /// <summary>
    /// Reads one language's table; a missing file logs a warning and gives an empty table.
    /// </summary>
    internal static Dictionary<string, string> LoadTable(LanguageCode code)
    {
        string path = TablePath(code);
        if (!File.Exists(path))
        {
            UnityEngine.Debug.LogWarning("Language table not found: " + path);
            return new Dictionary<string, string>(StringComparer.Ordinal);
        }
        return ParseTable(File.ReadAllLines(path, Encoding.UTF8));
    }

    /// <summary>Parses the lines of a table (format in the class summary).</summary>
    internal static Dictionary<string, string> ParseTable(IEnumerable<string> lines)
    {
        Dictionary<string, string> table = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (string raw in lines)
        {
            string line = raw.TrimEnd('\r');
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
            {
                continue;
            }
            int eq = line.IndexOf('=');
            if (eq <= 0)
            {
                continue;
            }
            string key = line.Substring(0, eq).Trim();
            if (key.Length == 0)
            {
                continue;
            }
            table[key] = Unescape(line.Substring(eq + 1));
        }
        return table;
    }

    /// <summary>Turns \n into a line break and \\ into a backslash; other text is kept.</summary>
    private static string Unescape(string value)
    {
        if (value.IndexOf('\\') < 0)
        {
            return value;
        }
        StringBuilder sb = new StringBuilder(value.Length);
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            if (c == '\\' && i + 1 < value.Length)
            {
                char next = value[i + 1];
                if (next == 'n')
                {
                    sb.Append('\n');
                    i++;
                    continue;
                }
                if (next == '\\')
                {
                    sb.Append('\\');
                    i++;
                    continue;
                }
            }
            sb.Append(c);
        }
        return sb.ToString();
    }
}
