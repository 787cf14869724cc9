/*
 * The table is loaded on the first call to s and then kept. s takes column 2 when the system
 * language is Russian and column 1 otherwise. It returns the key itself when the key is unknown or
 * its row lacks that column, for example a two-column row read in Russian.
 */
using System.Collections.Generic;
using UnityEngine;

//Строки из Resources/Localization: ключ, английский, русский через табуляцию
public static class Localizator
{
    private static Dictionary<string, string[]> _strings;

    public static SystemLanguage GetLanguage()
    {
        return Application.systemLanguage == SystemLanguage.Russian ? SystemLanguage.Russian : SystemLanguage.English;
    }

    public static string s(string key)
    {
        if (_strings == null) Load();
        int column = GetLanguage() == SystemLanguage.Russian ? 2 : 1;
        string[] param;
        return _strings.TryGetValue(key, out param) && param.Length > column ? param[column] : key;
    }

    private static void Load()
    {
        _strings = new Dictionary<string, string[]>();
        TextAsset text = Resources.Load<TextAsset>("Localization");
        foreach (var line in text.text.Split('\n'))
        {
            // Strips the carriage return of CRLF files so the last column is clean; when a key
            // repeats, its later row is kept.
            string[] param = line.TrimEnd('\r').Split('\t');
            _strings[param[0]] = param;
        }
    }
}
