/*
 * Holds the tank configuration asset as a lazily loaded singleton and keeps its tank entries up to
 * date from a published tab-separated sheet. The first access to Instant loads the asset from
 * Resources. If a saved version is higher than the asset's, it swaps in an encrypted PlayerPrefs
 * copy of TankParams, and then it starts LoadFromGD on a hidden persistent object. LoadFromGD
 * hands the downloaded text to Parser, which accepts it only if its version row is higher than the
 * current version, patches matching tanks in place, saves them back to PlayerPrefs and destroys
 * the helper object. Every static lookup reads through Instant, so any of them can start this
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Dordevel;

[CreateAssetMenu(fileName = "Assets/Resources/TankParamsList", menuName = "GameConfigs/Base/TankParamsList", order = 1)]
public class TankParamsList : ScriptableObject
{
    /// <summary>
    /// Address of the published sheet, requested as tab-separated text; both download methods read
    /// from it.
    /// </summary>
    private const string googleDocsUrl =
        "https://docs.google.com/spreadsheets/d/e/TANK_PARAMS_SHEET_ID/pub?output=tsv";

    /// <summary>
    /// Tank entries: GetTank finds them by ID, while Parser matches sheet rows to them by Name, and
    /// the entry at index 0 is GetTank's fallback.
    /// </summary>
    public TankParams[] TankParams;
    /// <summary>
    /// GetTankStat indexes these by Type on its first call, and two entries with the same Type make
    /// that call throw.
    /// </summary>
    public TankStatWithIcon[] TankStats;
    public TankClass[] TankClasses;
    /// <summary>
    /// Version as text with either a comma or a dot as the decimal mark; every comparison turns
    /// commas into dots and parses with the invariant culture, so "1,5" reads as 1.5.
    /// </summary>
    public string Version = "0";

    /// <summary>
    /// Set by the Instant getter; Parser and DestroyLoadObject read it and expect it to be set
    /// already.
    /// </summary>
    private static TankParamsList _instant;
    /// <summary>
    /// Filled on the first GetTankStat call; nothing in this class clears or rebuilds it, so later
    /// edits to TankStats are not reflected.
    /// </summary>
    private static Dictionary<TankStat.StatType, TankStatWithIcon> tankStatsDictionary;
    /// <summary>
    /// Helper component that runs the download coroutine, since a ScriptableObject cannot start
    /// coroutines itself.
    /// </summary>
    private EmptyBehaviour loadObject;

    public static TankParamsList Instant
    {
        get
        {
            if (_instant == null)
            {
                _instant = Resources.Load<TankParamsList>("TankParamsList");
                try
                {
                    // The saved copy is used only when a saved version exists and is strictly
                    // greater than the asset's, e.g. asset "1" and saved "1,2" gives 1 < 1.2, so
                    // the cached tanks replace the asset's; a parse failure is swallowed and the
                    // asset values stay.
                    if (PlayerPrefs.HasKey("TankParamsListVersion") &&
                        Convert.ToSingle(_instant.Version.Replace(',', '.'), CultureInfo.InvariantCulture) <
                        Convert.ToSingle(PlayerPrefs.GetString("TankParamsListVersion").Replace(',', '.'), CultureInfo.InvariantCulture))
                    {
                        // The key is the SHA1 of a fixed name, the same key Parser writes under.
                        var secureKey = SavePrefs.SHA1("TankParamsListTankParams");
                        if (PlayerPrefs.HasKey(secureKey))
                            _instant.TankParams =
                                SavePrefs.DeserializeFromBytes<TankParams[]>(
                                    SavePrefs.DecryptByRijndael(
                                        SavePrefs.ConvertFromHex(
                                            PlayerPrefs.GetString(
                                                secureKey))));
                        // The saved version is adopted even when the data key is absent, so a
                        // later download must beat this version to be applied.
                        _instant.Version = PlayerPrefs.GetString("TankParamsListVersion");
                    }
                }
                catch (Exception e)
                {
                }

                // The download starts on first access even when cached data was loaded; Parser
                // decides whether its result replaces that data.
                try
                {
                    _instant.loadObject = new GameObject("loadObject").AddComponent<EmptyBehaviour>();
                    // Kept across scene loads so the coroutine survives a scene change;
                    // DestroyLoadObject removes it when the download ends.
                    DontDestroyOnLoad(_instant.loadObject.gameObject);
                    _instant.loadObject.StartCoroutine(LoadFromGD());
                }
                catch (Exception e)
                {
                }
            }


            return _instant;
        }
    }

    /// <summary>
    /// Called from the failure path of LoadFromGD and at the end of Parser, so the helper lives for
    /// one download only.
    /// </summary>
    private static void DestroyLoadObject()
    {
        if (_instant != null && _instant.loadObject != null) Destroy(_instant.loadObject.gameObject);
    }

    /// <summary>
    /// Linear search by ID; an unknown ID returns the first entry rather than null, and with an
    /// empty array that fallback throws.
    /// </summary>
    public static TankParams GetTank(int id)
    {
        for (var i = 0; i < Instant.TankParams.Length; i++)
        {
            if (Instant.TankParams[i].ID == id)
                return Instant.TankParams[i];
        }

        return Instant.TankParams[0];
    }

    /// <summary>
    /// Adds 5 for each level the first technology defines for this tank's class, e.g. strength 20
    /// with 4 levels gives 40; the tank's Class must be a valid index into that technology's
    /// TankClass.
    /// </summary>
    public static float GetMaxTankStrenght(int id)
    {
        var tank = GetTank(id);
        var maxStrenght = tank.Strenght;
        maxStrenght += TechnologiesList.Instance.Technologies[0].TankClass[tank.Class].Levels.Length * 5;

        return maxStrenght;
    }

    /// <summary>
    /// Collects tanks whose strength lies in the inclusive range from min to max, in array order;
    /// returns an empty list when none match.
    /// </summary>
    public static List<TankParams> GetTanksByStrenght(float min, float max)
    {
        var result = new List<TankParams>();
        for (var i = 0; i < Instant.TankParams.Length; i++)
        {
            var t = Instant.TankParams[i];

            if (t.Strenght >= min && t.Strenght <= max)
            {
                result.Add(t);
            }
        }
        return result;
    }

    /// <summary>
    /// Starts from GetTank(0) and keeps the strongest tank not above the given strength; the strict
    /// comparison keeps the earlier of equal tanks. E.g. strengths 10, 20 and 30 with a query of 25
    /// give the 20 tank. If no tank qualifies, the starting tank is returned even when it is
    /// stronger than the query.
    /// </summary>
    public static TankParams GetTankByStrenght(float strenght)
    {
        var result = GetTank(0);
        for (var i = 0; i < Instant.TankParams.Length; i++)
        {
            var t = Instant.TankParams[i];
            if (t.Strenght <= strenght && t.Strenght > result.Strenght)
            {
                result = t;
            }
        }

        return result;
    }

    /// <summary>
    /// An unknown type throws KeyNotFoundException.
    /// </summary>
    public static TankStatWithIcon GetTankStat(TankStat.StatType type)
    {
        if (tankStatsDictionary == null)
        {
            tankStatsDictionary = new Dictionary<TankStat.StatType, TankStatWithIcon>();
            for (var i = 0; i < Instant.TankStats.Length; i++)
            {
                tankStatsDictionary.Add(Instant.TankStats[i].Type, Instant.TankStats[i]);
            }
        }

        return tankStatsDictionary[type];
    }

    /// <summary>
    /// Polls the request once per frame and gives up after about 5 seconds; on timeout or error it
    /// frees the request and the helper object itself, otherwise Parser removes the helper.
    /// </summary>
    private static IEnumerator LoadFromGD()
    {
        var request
            = new WWW(googleDocsUrl);
        var startTime = DateTime.Now;
        while (!request.isDone && (DateTime.Now - startTime).TotalSeconds < 5)
        {
            yield return null;
        }

        if (!request.isDone || request.error != null)
        {
            Debug.Log("TankParams LoadFromGD request error");
            Debug.Log(request.error);
            request.Dispose();
            DestroyLoadObject();
            yield break;
        }

        Parser(request.text);
        request.Dispose();
    }

    /// <summary>
    /// Same download, but blocking: it spins without yielding until the request finishes or 5
    /// seconds pass, and on failure it leaves the helper object in place.
    /// </summary>
    private static void LoadFromGDSimple()
    {
        var request
            = new WWW(googleDocsUrl);
        var startTime = DateTime.Now;
        while (!request.isDone && (DateTime.Now - startTime).TotalSeconds < 5)
        {
            //exit cycle, if done or time is out
        }

        if (!request.isDone || request.error != null)
        {
            Debug.Log("TankParams LoadFromGD request error");
            Debug.Log(request.error);
            request.Dispose();
            return;
        }

        Parser(request.text);
    }

    /// <summary>
    /// Makes two passes over the lines: the first finds the version row, the second applies
    /// per-tank rows. Any exception aborts the update and is only logged, including a version that
    /// is missing or not higher than the current one; rows applied before the exception stay in
    /// memory but are not saved.
    /// </summary>
    static void Parser(string handlerText)
    {
        try
        {
            TankParams currentTankParams = null;
            var lines = handlerText.Split('\n');
            string version = null;
            for (var i = 0; i < lines.Length; i++)
            {
                var words = lines[i].Split('\t');
                // Split always yields at least one element, so in practice this skips rows whose
                // first cell is empty.
                if (words.Length < 1 || string.IsNullOrEmpty(words[0])) continue;
                if (words[0].ToLower() == "version")
                {
                    // A version row with no value ends the search with version still null; lines
                    // split on '\n' keep a trailing '\r', so a lone '\r' counts as empty.
                    if (words.Length < 2 || string.IsNullOrEmpty(words[1]) || words[1] == "\r") break;
                    version = words[1];
                    break;
                }
            }

            // A sheet whose version is not strictly higher is rejected, e.g. sheet "2" against
            // current "2,0".
            if (version == null || Convert.ToSingle(version.Replace(',', '.'), CultureInfo.InvariantCulture) <= Convert.ToSingle(_instant.Version.Replace(',', '.'), CultureInfo.InvariantCulture))
                throw new ArgumentException("version from GD is not correct");

            for (var i = 0; i < lines.Length; i++)
            {
                var words = lines[i].Split('\t');
                if (words.Length < 1 || string.IsNullOrEmpty(words[0])) continue;
                // Rows before the first name row are skipped, and so are rows after a name that
                // matched no tank, until a later name row matches.
                if (currentTankParams == null && words[0].ToLower() != "name") continue;
                switch (words[0].ToLower())
                {
                    case "name":
                        // Cleared first so an unknown name stops later rows from writing into the
                        // previously matched tank.
                        currentTankParams = null;
                        for (var j = 0; j < _instant.TankParams.Length; j++)
                        {
                            if (_instant.TankParams[j].Name == words[1])
                            {
                                currentTankParams = _instant.TankParams[j];
                                break;
                            }
                        }

                        break;
                    case "class":
                        // Read as a float and truncated, e.g. "2,7" becomes class 2.
                        currentTankParams.Class = (int) Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    case "price":
                        // An unrecognised currency word keeps the existing Type, but the third
                        // cell still overwrites Value.
                        if (String.Equals(words[1], "money"))
                        {
                            currentTankParams.Price.Type = PlayerInfo.Param.Money;
                        }
                        else if (String.Equals(words[1], "crystal"))
                        {
                            currentTankParams.Price.Type = PlayerInfo.Param.PremiumMoney;
                        }

                        currentTankParams.Price.Value = Convert.ToSingle(words[2].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    case "requirements":
                        // Only "level" and "league" change the type; the third cell always sets
                        // the value.
                        if (String.Equals(words[1], "level"))
                        {
                            currentTankParams.Requirements.Type = RequirementType.ReqType.Level;
                        }
                        else if (String.Equals(words[1], "league"))
                        {
                            currentTankParams.Requirements.Type = RequirementType.ReqType.League;
                        }

                        currentTankParams.Requirements.Value = Convert.ToSingle(words[2].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    // This row and the next four each update only the first Params entry of their
                    // stat type (Damage, ShootSpeed, Health, Speed, Mobility); a tank with no such
                    // entry ignores the row.
                    case "урон, множ":
                        for (var j = 0; j < currentTankParams.Params.Length; j++)
                        {
                            if (currentTankParams.Params[j].Type == TankStat.StatType.Damage)
                            {
                                currentTankParams.Params[j].Value = Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }

                        break;
                    case "перезарядка, множ":
                        for (var j = 0; j < currentTankParams.Params.Length; j++)
                        {
                            if (currentTankParams.Params[j].Type == TankStat.StatType.ShootSpeed)
                            {
                                currentTankParams.Params[j].Value = Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }

                        break;
                    case "прочность, ед":
                        for (var j = 0; j < currentTankParams.Params.Length; j++)
                        {
                            if (currentTankParams.Params[j].Type == TankStat.StatType.Health)
                            {
                                currentTankParams.Params[j].Value = Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }

                        break;
                    case "скорость":
                        for (var j = 0; j < currentTankParams.Params.Length; j++)
                        {
                            if (currentTankParams.Params[j].Type == TankStat.StatType.Speed)
                            {
                                currentTankParams.Params[j].Value = Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }

                        break;
                    case "мобильность":
                        for (var j = 0; j < currentTankParams.Params.Length; j++)
                        {
                            if (currentTankParams.Params[j].Type == TankStat.StatType.Mobility)
                            {
                                currentTankParams.Params[j].Value = Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                break;
                            }
                        }

                        break;
                    // These numeric rows write straight into the tank's own fields.
                    case "strenght":
                        currentTankParams.Strenght = Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    case "experience":
                        currentTankParams.Experience = Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                    case "coins":
                        currentTankParams.Coins = Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                        break;
                }
            }

            // Reached only when every row applied without an exception.
            _instant.Version = version;
            try
            {
                // Saved under the same hashed key the Instant getter reads, with the version
                // stored beside it so the next launch can compare the two.
                string savekey = SavePrefs.SHA1("TankParamsListTankParams");
                PlayerPrefs.SetString(savekey,
                    SavePrefs.ConvertToHex(
                        SavePrefs.EncryptByRijndael(
                            SavePrefs.SerializeToBytes(
                                _instant.TankParams
                            ))));

                PlayerPrefs.SetString("TankParamsListVersion", version);
            }
            catch (Exception e)
            {
            }
        }
        catch (Exception e)
        {
            Debug.Log("TankParams Parser error: " + e.Message);
        }

        // Runs after both success and a logged failure, ending the helper object's life.
        DestroyLoadObject();
    }
}
