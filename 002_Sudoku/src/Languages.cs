/*
 * Keeps a static list of the languages found by LangFiles, built once in the static constructor
 * and rebuilt by EnumLanguages. Files whose parse yields no Name are skipped.
 */
using System.Collections;
using System.Windows.Forms;

internal static class Languages
{
    static Languages()
    {
        langFiles = new LangFiles();
        languages = new ArrayList();
        langNames = new ArrayList();
        EnumLanguages();
    }

    // null if the language is not found
    public static Language SetLanguage(string langName, bool refresh)
    {
        // langNames and languages are parallel lists, sorted together by ArrayService.Sort, so
        // index i must mean the same language in both. A refresh re-reads that language's file.
        int i = langNames.IndexOf(langName);
        if (i < 0)
        {
            return null;
        }
        Language lang = (Language)languages[i];
        if (refresh)
        {
            lang.Update();
        }
        return lang;
    }

    public static ArrayList Names
    {
        get
        {
            return langNames;
        }
    }

    public static int EnumLanguages()
    {
        ArrayList names = langNames;
        ArrayList langs = languages;
        langs.Clear();
        names.Clear();

        foreach (string path in langFiles.filePaths)
        {
            Language lang = new Language(path);
            string name = lang.Name;
            if (name != null)
            {
                langs.Add(lang);
                names.Add(name);
            }
        }

        ArrayService.Sort(names, langs);

        return names.Count;
    }

    private static LangFiles langFiles;
    private static ArrayList languages, langNames;
}
