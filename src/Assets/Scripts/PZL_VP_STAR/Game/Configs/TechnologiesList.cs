/*
 * Holds the technology upgrade tables as a lazily loaded singleton and refreshes them from a
 * published tab-separated sheet. Init loads the asset, swaps in an encrypted PlayerPrefs copy of
 * Technologies when its saved version is higher, then runs LoadFromGD on a persistent helper
 * object. Parser checks the sheet's version and writes per-level stat values, prices and delivery
 * times into the current tank class of each technology. It then saves the result. Instance calls
 * Init on every access, so the first reader starts the load.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using Dordevel;

[CreateAssetMenu(fileName = "Assets/Resources/TechnologiesList", menuName = "GameConfigs/Base/TechnologiesList", order = 1)]
public class TechnologiesList : ScriptableObject
{
    /// <summary>
    /// Address of the published sheet, requested as tab-separated text.
    /// </summary>
    private const string googleDocsUrl =
        "https://docs.google.com/spreadsheets/d/e/TECHNOLOGIES_SHEET_ID/pub?output=tsv";

    /// <summary>
    /// Upgrade trees: GetTechnology finds them by TechnoType, while the tank stat code indexes this
    /// array by position.
    /// </summary>
    public Technology[] Technologies;
    public Sprite[] LevelIcons;
    /// <summary>
    /// Compared as an invariant-culture float after commas become dots.
    /// </summary>
    public string Version = "0";

    /// <summary>
    /// Helper component that runs the download coroutine for this asset.
    /// </summary>
    private EmptyBehaviour loadObject;
    private static TechnologiesList instance;

    public static TechnologiesList Instance
    {
        get
        {
            Init();
            return instance;
        }
    }

    /// <summary>
    /// Returns at once when instance is set; otherwise it restores the cache and starts the
    /// download.
    /// </summary>
    private static void Init()
    {
        if (instance != null) return;
        instance = Resources.Load<TechnologiesList>("TechnologiesList");
        try
        {
            // Cached technologies are used only when the saved version is strictly greater than
            // the asset's; a parse error leaves the asset's values in place.
            if (PlayerPrefs.HasKey("TechnologiesListVersion") &&
                    Convert.ToSingle(instance.Version.Replace(',', '.'), CultureInfo.InvariantCulture) < Convert.ToSingle(PlayerPrefs.GetString("TechnologiesListVersion").Replace(',', '.'), CultureInfo.InvariantCulture))
            {
                // Hashed key matching the one Parser saves under.
                var secureKey = SavePrefs.SHA1("TechnologiesList");
                if (PlayerPrefs.HasKey(secureKey))
                    instance.Technologies =
                        SavePrefs.DeserializeFromBytes<Technology[]>(
                            SavePrefs.DecryptByRijndael(
                                SavePrefs.ConvertFromHex(
                                    PlayerPrefs.GetString(
                                        secureKey))));
                instance.Version = PlayerPrefs.GetString("TechnologiesListVersion");
            }
        }
        catch (Exception e)
        {
        }

        try
        {
            instance.loadObject = new GameObject("loadObject").AddComponent<EmptyBehaviour>();
            DontDestroyOnLoad(instance.loadObject.gameObject);
            instance.loadObject.StartCoroutine(LoadFromGD());
        }
        catch (Exception e)
        {
        }
    }

    private static void DestroyLoadObject()
    {
        if (instance != null && instance.loadObject != null) Destroy(instance.loadObject.gameObject);
    }

    /// <summary>
    /// Waits up to about 5 seconds, one frame at a time; on timeout or error it frees the request
    /// and the helper.
    /// </summary>
    private static IEnumerator LoadFromGD()
    {
        var www
            = new WWW(googleDocsUrl);
        var startTime = DateTime.Now;
        while (!www.isDone && (DateTime.Now - startTime).TotalSeconds < 5)
        {
            yield return null;
        }

        if (!www.isDone || www.error != null)
        {
            Debug.Log("Technologies LoadFromGD request error");
            Debug.Log(www.error);
            www.Dispose();
            DestroyLoadObject();
            yield break;
        }

        Parser(www.text);
        www.Dispose();
    }

    /// <summary>
    /// Blocking variant that spins until the request finishes or 5 seconds pass, without yielding
    /// to the frame loop.
    /// </summary>
    private static void LoadFromGDSimple()
    {
        var www
            = new WWW(googleDocsUrl);
        var startTime = DateTime.Now;
        while (!www.isDone && (DateTime.Now - startTime).TotalSeconds < 5)
        {
            //exit cycle, if done or time is out
        }

        if (!www.isDone || www.error != null)
        {
            Debug.Log("Technologies LoadFromGD request error");
            Debug.Log(www.error);
            www.Dispose();
            return;
        }

        Parser(www.text);
    }

    /// <summary>
    /// The first pass finds the version row; the second walks the sheet, treating the most recent
    /// class row as the target tank class. Each stat row fills TankStats[0] of every level of one
    /// technology, while the price and delivery rows fill every technology's levels. Exceptions are
    /// logged; they leave earlier changes in memory and skip the save.
    /// </summary>
    private static void Parser(string handlerText)
    {
        try
        {
            // Rows before any class row apply to class 0.
            int currentTankClass = 0;
            var lines = handlerText.Split('\n');
            string version = null;
            for (var i = 0; i < lines.Length; i++)
            {
                var words = lines[i].Split('\t');
                if (words.Length < 1 || string.IsNullOrEmpty(words[0])) continue;
                if (words[0].ToLower() == "version")
                {
                    if (words.Length < 2 || string.IsNullOrEmpty(words[1]) || words[1] == "\r") break;
                    version = words[1];
                    break;
                }
            }

            if (version == null || Convert.ToSingle(version.Replace(',', '.'), CultureInfo.InvariantCulture) <= Convert.ToSingle(instance.Version.Replace(',', '.'), CultureInfo.InvariantCulture))
                throw new ArgumentException("version from GD is not correct");
            for (var i = 0; i < lines.Length; i++)
            {
                var words = lines[i].Split('\t');
                if (words.Length < 1 || string.IsNullOrEmpty(words[0])) continue;

                // Reset on every line, so a row that is not a stat row leaves isParam false and
                // nothing is written below.
                float[] rowWords = null;
                Technology currentTech = null;
                bool isParam = false;
                switch (words[0].ToLower())
                {
                    case "class":
                        // Must be an integer such as "2"; a value like "2,5" throws and aborts the
                        // whole update.
                        currentTankClass = Convert.ToInt32(words[1]);
                        break;
                    case "урон, ед":
                        rowWords = GetFloatValuesFromRow(words);
                        currentTech = GetTechnology(Technology.Type.Gun);
                        for (var j = 0; j < rowWords.Length; j++)
                        {
                            // Nonzero cells are reduced by 1, e.g. 1.25 becomes 0.25, while empty
                            // cells stay 0.
                            if (rowWords[j] != 0)
                                rowWords[j] -= 1;
                        }
                        isParam = true;
                        break;
                    case "перезарядка, c":
                        rowWords = GetFloatValuesFromRow(words);
                        currentTech = GetTechnology(Technology.Type.Tower);
                        for (var j = 0; j < rowWords.Length; j++)
                        {
                            if (rowWords[j] != 0)
                                rowWords[j] -= 1;
                        }
                        isParam = true;
                        break;
                    case "прочность, ед":
                        rowWords = GetFloatValuesFromRow(words);
                        // The armour row is stored as read, without subtracting 1.
                        currentTech = GetTechnology(Technology.Type.Armor);
                        isParam = true;
                        break;
                    case "скорость":
                        rowWords = GetFloatValuesFromRow(words);
                        currentTech = GetTechnology(Technology.Type.Engine);
                        for (var j = 0; j < rowWords.Length; j++)
                        {
                            if (rowWords[j] != 0)
                                rowWords[j] -= 1;
                        }
                        isParam = true;
                        break;
                    case "мобильность":
                        rowWords = GetFloatValuesFromRow(words);
                        currentTech = GetTechnology(Technology.Type.Track);
                        for (var j = 0; j < rowWords.Length; j++)
                        {
                            if (rowWords[j] != 0)
                                rowWords[j] -= 1;
                        }
                        isParam = true;
                        break;
                    case "цена":
                        rowWords = GetFloatValuesFromRow(words);
                        for (int j = 0; j < Enum.GetValues(typeof(Technology.Type)).Length; j++)
                        {
                            // Casts each index to Technology.Type, matching the enum's default
                            // values 0 to 4; a type with no technology gives null and throws here.
                            currentTech = GetTechnology((Technology.Type)j);

                            // Cells beyond the level count are ignored, and levels past the last
                            // cell keep their old values.
                            for (var k = 0; k < rowWords.Length && k < currentTech.TankClass[currentTankClass].Levels.Length; k++)
                            {
                                currentTech.TankClass[currentTankClass].Levels[k].Price = (int)rowWords[k];
                            }
                        }

                        break;
                    case "время доставки":
                        rowWords = GetFloatValuesFromRow(words);
                        for (var j = 0; j < Enum.GetValues(typeof(Technology.Type)).Length; j++)
                        {
                            currentTech = GetTechnology((Technology.Type)j);

                            for (var k = 0; k < rowWords.Length && k < currentTech.TankClass[currentTankClass].Levels.Length; k++)
                            {
                                currentTech.TankClass[currentTankClass].Levels[k].DeliverySeconds = (int)rowWords[k];
                            }
                        }

                        break;
                }

                // Only the first stat of each level is written, so each level's TankStats needs at
                // least one entry.
                if (isParam)
                {
                    for (var k = 0; k < rowWords.Length && k < currentTech.TankClass[currentTankClass].Levels.Length; k++)
                    {
                        currentTech.TankClass[currentTankClass].Levels[k].TankStats[0].Value = rowWords[k];
                    }
                }
            }

            // The version is updated and saved only after the whole sheet applied.
            instance.Version = version;
            try
            {
                string savekey = SavePrefs.SHA1("TechnologiesList");
                PlayerPrefs.SetString(savekey, 
                    SavePrefs.ConvertToHex(
                    SavePrefs.EncryptByRijndael(
                    SavePrefs.SerializeToBytes(
                    instance.Technologies
                    ))));

                PlayerPrefs.SetString("TechnologiesListVersion", version);
            }
            catch (Exception e)
            {
            }
        }
        catch (Exception e)
        {
            Debug.Log("Technologies Parser error: " + e.Message);
        }

        DestroyLoadObject();
    }

    /// <summary>
    /// Turns every cell after the label into a float, with empty cells or a lone '\r' as 0, e.g.
    /// ["label", "100", "", "2,5"] gives [100, 0, 2.5].
    /// </summary>
    private static float[] GetFloatValuesFromRow(string[] row)
    {
        if (row.Length < 2) return new float[0];
        var result = new float[row.Length - 1];

        for (var i = 1; i < row.Length; i++)
        {
            if (string.IsNullOrEmpty(row[i]) || row[i] == "\r")
            {
                result[i - 1] = 0;
            }
            else
            {
                result[i - 1] = Convert.ToSingle(row[i].Replace(',', '.'), CultureInfo.InvariantCulture);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first technology of the given type, or null.
    /// </summary>
    private static Technology GetTechnology(Technology.Type type)
    {
        for (var i = 0; i < instance.Technologies.Length; i++)
        {
            if (instance.Technologies[i].TechnoType == type)
            {
                return instance.Technologies[i];
            }
        }
        return null;
    }
}
