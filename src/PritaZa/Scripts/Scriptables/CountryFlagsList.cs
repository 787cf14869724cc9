/*
 * Builds static lookups of country flag sprites keyed by sprite name, taken from
 * Resources/CountryFlags. It adds English and Russian names from a tab-separated text asset, and
 * maps system language names to country keys from a second one. Each public getter calls Init on
 * first use, and Init runs only once because of _initialized.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class CountryFlagsList {
   public class CountryFlagInfo {
		public string Name;
		public Sprite Icon;
		public string EnName;
		public string RuName;
	}

	private static bool _initialized;
    private static Dictionary<string,CountryFlagInfo> _flags;
	private static Dictionary<string,string> _countryByLang;
	private static Sprite aiControlFlag;
	public static void Init() {
		if (_initialized) return;
        Sprite[] sprites = Resources.LoadAll<Sprite>("CountryFlags/");
        _flags = new Dictionary<string, CountryFlagInfo>();
        for (int i = 0; i < sprites.Length; i++) {
            // Dictionary.Add throws if two sprites share a name.
            _flags.Add(sprites[i].name, new CountryFlagInfo {Name = sprites[i].name, Icon = sprites[i]});
        }

        ParseTranslations();
		LoadCountryByLang();

		aiControlFlag = Resources.Load<Sprite>("aiControlFlag");

        _initialized = true;
    }


	public static Sprite GetFlag(string name) {
        if (!_initialized) Init();

		// The special name is checked before the dictionary, so it needs no sprite among the
		// country flags.
		if (string.Equals(name, "aicontrol")) {
			return aiControlFlag;
		}

		if (!_flags.ContainsKey(name)) return null;

		return _flags[name].Icon;
    }

	public static CountryFlagInfo GetFlagInfo(string name) {
		if (!_initialized) Init();

		if (!_flags.ContainsKey(name)) return null;

		return _flags[name];
	}

	public static CountryFlagInfo[] GetAllFlags() {
		if (!_initialized) Init();

		return _flags.Values.ToArray();
	}

	public static string GetCountryByLang(SystemLanguage lang) {
		if (!_initialized) Init();
		var key = lang.ToString();
		if (_countryByLang.ContainsKey(key)) {
			return _countryByLang[key];
		}
		// Any language missing from the mapping file falls back to "us".
		return "us";
	}


    private static void ParseTranslations() {
        TextAsset text = Resources.Load<TextAsset>("CountryFlags/countries_loc");
        if (text != null) {
            // Each line is key TAB English name, with an optional TAB Russian name. The key is
            // lowercased, so it only matches lowercase sprite names, and lines whose key has no
            // sprite are ignored.
            string[] lines = text.text.Split('\n');
            for (int i = 0; i < lines.Length; i++) {
                string[] param = lines[i].Split('\t');
                if (param.Length > 1) {
					string key = param[0].ToLower();
                	if (_flags.ContainsKey(key)) {
						CountryFlagInfo country = _flags[key];
						country.EnName = param[1];
						if (param.Length > 2) {
							country.RuName = param[2];
						}
					}
                }
            }
        }
    }

	private static void LoadCountryByLang() {
		_countryByLang = new Dictionary<string, string>();
		TextAsset text = Resources.Load<TextAsset>("CountryFlags/country_language");
        if (text != null) {
            string[] lines = text.text.Split('\n');
            for (int i = 0; i < lines.Length; i++) {
                string[] param = lines[i].Split('\t');
                if (param.Length > 1) {
                    // Maps a SystemLanguage name to a country key. A duplicate language line
                    // throws from Add.
                    _countryByLang.Add(param[0], param[1]);
                }
            }
        }
	}
}
