/*
 * Adapts bot opponents to the player. A table of named coefficients, seeded with defaults,
 * restored from encrypted prefs and overridden by a downloaded tab-separated sheet, drives every
 * formula. InitializeBotDifficulty builds a match's bots: it picks alpha and aggressive bots,
 * shifts the player's tier strength when difficulty has left its band, saves coefficients, rolls
 * each bot's strength, then refreshes bot difficulty every five seconds while a game runs.
 * Difficulty follows changes in the player's score per second, and the last five kill/death pairs
 * steer randomness and aggression.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Dordevel;

/// <summary>
/// Per-bot result of InitializeBotDifficulty: Difficulty is clamped to [0,1] and updated during the
/// match, Strenght is rolled once at start, and Alpha bots get extra difficulty and strength.
/// </summary>
public class BotDifficultyParams
{
    public float Difficulty;
    public BotStrenght.BotBehaviorType BehaviorType;
    public bool Alpha;
    public float Strenght;
}

public static class BotDifficulty
{
    const string historyKey = "BotDifficultyMatchesHistory";
    const string calcCoefsKey = "BotDiffculityCalcCoefs";
    /// <summary>
    /// Number of recent matches kept and averaged by GetKillToDeath.
    /// </summary>
    static int historyLenght = 5;

    /// <summary>
    /// Named tuning values; once Init has run, CheckCalcCoefs guarantees the default keys exist,
    /// and Difficulty holds the running adaptive level.
    /// </summary>
    static Dictionary<string, float> calcCoefs;
    static List<ValuePair<int, int>> matchesHistory;
    static List<BotDifficultyParams> currentBots;

    /// <summary>
    /// Hosts the download coroutine; kept across scene loads and destroyed when the download ends
    /// or fails.
    /// </summary>
    static EmptyBehaviour loadObject;
    /// <summary>
    /// Runs the five-second refresh loop. It is not kept across scene loads; once destroyed,
    /// Unity's null check makes InitializeBotDifficulty create a new one.
    /// </summary>
    static EmptyBehaviour difficultyUpdater;
    /// <summary>
    /// Score-per-second sample from the previous refresh, reset to 0 at match start so the first
    /// delta equals the current rate.
    /// </summary>
    static float lastScoreToSecond;

    static bool initialized = false;

    public static void Init()
    {
        if (initialized)
            return;

        // History is stored as hex of serialized bytes; any read or decode failure starts with an
        // empty list.
        if(PlayerPrefs.HasKey(historyKey))
        {
            try
            {
                var str = PlayerPrefs.GetString(historyKey);
                matchesHistory = SavePrefs.DeserializeFromBytes<List<ValuePair<int, int>>>(SavePrefs.ConvertFromHex(str));
            }
            catch (Exception e)
            {
                matchesHistory = new List<ValuePair<int, int>>();
            }
        }
        else
        {
            matchesHistory = new List<ValuePair<int, int>>();
        }

        // Missing entries are padded from lifetime stats as one (kills per death, 1) pair; 37
        // kills and 10 deaths give (3, 1). With one death or fewer the raw kill total is used.
        if(matchesHistory.Count < historyLenght)
        {
            var kills = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchKill);
            var deaths = PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.Death);

            if (deaths > 1f)
                kills = kills / deaths;
            deaths = 1;

            for (int i = matchesHistory.Count; i < historyLenght; i++)
            {
                matchesHistory.Add(new ValuePair<int, int> ((int)kills, (int)deaths));
            }
        }

        // Keeps only the newest five entries by dropping from the front.
        while(matchesHistory.Count > historyLenght)
        {
            matchesHistory.RemoveAt(0);
        }

        try
        {
            // Coefficients are stored under a SHA1 of the key name as hex of encrypted serialized
            // bytes, and SaveCoefs writes the same chain in reverse. On any failure the defaults
            // below are used.
            var prefsKey = SavePrefs.SHA1(calcCoefsKey);
            if (PlayerPrefs.HasKey(prefsKey))
            {
                var val = PlayerPrefs.GetString(prefsKey);
                var encryptedVal = SavePrefs.ConvertFromHex(val);
                var decrVal = SavePrefs.DecryptByRijndael(encryptedVal);
                calcCoefs = SavePrefs.DeserializeFromBytes<Dictionary<string, float>>(decrVal);
            }
        }
        catch(Exception e)
        {
            //nothing to do just recalc coefs
        }

        // Runs after the stored values are read, so only missing keys get defaults.
        CheckCalcCoefs();

        try
        {
            loadObject = new GameObject("loadObject").AddComponent<EmptyBehaviour>();
            GameObject.DontDestroyOnLoad(loadObject.gameObject);
            // The download runs asynchronously; until it finishes, the stored or default
            // coefficients are in effect.
            loadObject.StartCoroutine(LoadFromGD());
        }
        catch (Exception e)
        {
            //nothing: just load standart coefs
        }

        initialized = true;
    }

    /// <summary>
    /// Init leaves the history at five entries, so removing the oldest and appending keeps the
    /// length fixed. Saving coefficients here also persists any Difficulty change from the match.
    /// </summary>
    public static void UpdateMatchHistory(int kills, int deaths)
    {
        Init();
        matchesHistory.RemoveAt(0);
        matchesHistory.Add(new ValuePair<int,int>(kills, deaths));

        try
        {
            PlayerPrefs.SetString(historyKey, SavePrefs.ConvertToHex(SavePrefs.SerializeToBytes(matchesHistory)));
        }
        catch (Exception e)
        {
            //nothing is fine
        }

        SaveCoefs();
    }

    public static float GetKillToDeath()
    {
        Init();

        float value = 0;

        for(int i = 0; i < matchesHistory.Count; i++)
        {
            // Per-match ratio with zero deaths counted as one; (2,1), (4,2), (0,0), (6,3), (3,1)
            // average to 9/5 = 1.8, and the result is then clamped to [0, 5].
            value += (float)matchesHistory[i].Key / (float)(matchesHistory[i].Value != 0 ? matchesHistory[i].Value : 1);
        }

        value /= matchesHistory.Count;

        if (value < 0f)
            value = 0f;
        if (value > 5)
            value = 5f;

        return value;
    }

    public static List<BotDifficultyParams> InitializeBotDifficulty(int count)
    {
        Init();
        lastScoreToSecond = 0;
        currentBots = new List<BotDifficultyParams>();

        for (int i = 0; i < count; i++)
        {
            currentBots.Add(new BotDifficultyParams());
        }

        // Order matters: Alpha flags must exist before strength and difficulty read them, and the
        // tier strength is adjusted and saved before bots roll their strength from it.
        InitBotBehaviorType();
        RecalcBotStrenght();
        SaveCoefs();
        InitBotStrenght();
        RefreshDifficulty();

        // An existing updater has its previous loop stopped, so one refresh loop runs per match.
        if (difficultyUpdater == null)
        {
            var difficultyObject = new GameObject("botDifficultyUpdater");
            difficultyUpdater = difficultyObject.AddComponent<EmptyBehaviour>();
        }
        else
            difficultyUpdater.StopAllCoroutines();

        difficultyUpdater.StartCoroutine(RefreshDifficultyCoroutine());

        return currentBots;
    }

    static void RefreshDifficulty()
    {
        // Difficulty moves only when score per second changed by more than 1 since the last
        // sample: up while the rate is positive, down while it is negative. With defaults, delta
        // 10 and battle coefficient 0.5 add 0.0000065*100*1 + 0.0005*10*1 = 0.00565.
        float scorePerSecond = DeathmatchStatistics.GetScoreToSecond();
        float delta = scorePerSecond - lastScoreToSecond;
        lastScoreToSecond = scorePerSecond;

        float battleCoef = GetBattleCoef();

        if(delta > 1f && scorePerSecond > 0)
        {
            calcCoefs["Difficulty"] += calcCoefs["DiffIncrA"] * delta * delta * (battleCoef + 0.5f) + calcCoefs["DiffIncrB"] * delta * (battleCoef * 2);
        }
        else if (delta < -1f && scorePerSecond < 0)
        {
            delta *= -1;
            // A higher battle coefficient shrinks drops: at 0.5 both factors are 1, and at 1 the
            // linear term vanishes.
            calcCoefs["Difficulty"] -= calcCoefs["DiffDropA"] * delta * delta * (1.5f - battleCoef) + calcCoefs["DiffDropB"] * delta * (2f - battleCoef * 2);
        }

        // Base Difficulty is not clamped here; only each bot's copy is, after alpha bots add
        // DiffAlpha (0.15 by default).
        float diff = calcCoefs["Difficulty"];
        float alpha = calcCoefs["DiffAlpha"];

        for (int i = 0; i < currentBots.Count; i++)
        {
            float diffValue = diff;

            if (currentBots[i].Alpha)
                diffValue += alpha;

            if (diffValue < 0f)
                diffValue = 0;
            else if (diffValue > 1f)
                diffValue = 1f;

            currentBots[i].Difficulty = diffValue;
        }
    }

    /// <summary>
    /// Refreshes only while GameController.isGame is set; the loop runs until its coroutines are
    /// stopped.
    /// </summary>
    static IEnumerator RefreshDifficultyCoroutine()
    {
        WaitForSeconds delay = new WaitForSeconds(5f);
        while(true)
        {
            yield return delay;
            if (GameController.isGame)
                RefreshDifficulty();
        }
    }

    /// <summary>
    /// Turns out-of-band difficulty into a change of the tier strength for the player's current
    /// tank class and pulls Difficulty back to the band edge. With defaults, difficulty 0.1 is 0.1
    /// below DiffMin, so Strenght1 drops by 6.5*0.1 = 0.65 and Difficulty becomes 0.2.
    /// </summary>
    static void RecalcBotStrenght()
    {
        float difficulty = calcCoefs["Difficulty"];

        float diffMin = calcCoefs["DiffMin"];
        float diffMax = calcCoefs["DiffMax"];

        // Default keys exist only for classes 0 to 3; other classes rely on keys from the sheet.
        string tankStrenghtAdd = "Strenght" + TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class;
        string tankStrenghtMaxAdd = "StrMax" + TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class;

        if(difficulty < diffMin)
        {
            float delta = diffMin - difficulty;
            calcCoefs[tankStrenghtAdd] -= calcCoefs["StrDropA"] * delta * delta + calcCoefs["StrDropB"] * delta;

            // If strength falls below zero it is held at 0 and difficulty restarts at 0, or at
            // -0.1 for a player without wins.
            if(calcCoefs[tankStrenghtAdd] < 0f)
            {
                calcCoefs[tankStrenghtAdd] = 0f;
                if (PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon) < 1f)
                {
                    calcCoefs["Difficulty"] = -0.1f;
                }
                else
                {
                    calcCoefs["Difficulty"] = 0f;
                }
            }
            else
            {
                calcCoefs["Difficulty"] = diffMin;
            }
        }else if(difficulty > diffMax)
        {
            float delta = difficulty - diffMax;
            calcCoefs[tankStrenghtAdd] += calcCoefs["StrIncrA"] * delta * delta + calcCoefs["StrIncrB"] * delta;

            // This flag moves GetBattleCoef from the starter table to the repeating table for
            // good.
            PlayerPrefs.SetInt("BotStrenghtIncremented", 1);

            calcCoefs["Difficulty"] = diffMax;
        }

        // Cap is the lower of the player's tank strength plus StrMaxDelta and StrMax for the
        // class; tank strength 80 gives 105, under StrMax1 of 115.
        var maxAllowedStrenght = Utils.CalcTankStrenght(StaticData.PlayerParams.TankID, StaticData.Technologies[StaticData.PlayerParams.TankID]) + calcCoefs["StrMaxDelta"];

        if(maxAllowedStrenght > calcCoefs[tankStrenghtMaxAdd])
        {
            maxAllowedStrenght = calcCoefs[tankStrenghtMaxAdd];
        }

        if(calcCoefs[tankStrenghtAdd] > maxAllowedStrenght)
        {
            calcCoefs[tankStrenghtAdd] = maxAllowedStrenght;
        }

        // Class floors (25, 75, 130 for classes 1 to 3, 0 otherwise) are applied after the cap, so
        // a floor wins over a lower cap.
        float minValue = 0;
        if (TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class == 1)
        {
            minValue = 25f;
        }
        else if (TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class == 2)
        {
            minValue = 75f;
        }
        else if (TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class == 3)
        {
            minValue = 130f;
        }

        if (calcCoefs[tankStrenghtAdd] < minValue)
            calcCoefs[tankStrenghtAdd] = minValue;
    }

    /// <summary>
    /// Each bot gets tier strength plus a random roll, StrAdd, a battle-coefficient shift of (coef
    /// - 0.5)*StrIncrB and the alpha bonus, floored at 0.
    /// </summary>
    static void InitBotStrenght()
    {
        float strenghtAdditionVal = calcCoefs["Strenght" + TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class];

        float strenghtRandMin = calcCoefs["StrRandMin"];
        float strenghtRandMax = calcCoefs["StrRandMax"];
        float randKDCoef = calcCoefs["StrRandKDCoef"];

        float strenghtAdd = calcCoefs["StrAdd"];

        // The random upper bound grows with kill/death: with defaults (5, coefficient 0.5) it is
        // 2.5 at KD 0, 3.75 at KD 2.5 and 5 at KD 5.
        var preparedRandMax = strenghtRandMax * (1f - randKDCoef) + strenghtRandMax * (randKDCoef * GetKillToDeath() / 5f);

        float alphaBonus = calcCoefs["StrAlpha"];

        float battleCoef = GetBattleCoef();


        for (int i = 0; i < currentBots.Count; i++)
        {


            float strenght = strenghtAdditionVal + UnityEngine.Random.Range(strenghtRandMin, preparedRandMax) + strenghtAdd;
            strenght += (battleCoef - 0.5f) * calcCoefs["StrIncrB"];

            if (currentBots[i].Alpha)
                strenght += alphaBonus;

            if (strenght < 0f)
                strenght = 0f;

            currentBots[i].Strenght = strenght;
        }
    }

    /// <summary>
    /// Bots not picked keep the enum default Normal; Fearful is not assigned here.
    /// </summary>
    static void InitBotBehaviorType()
    {
        List<int> ids = new List<int>();

        for (int i = 0; i < currentBots.Count; i++)
        {
            ids.Add(i);
        }

        // Integer division: 5 bots give 2 alphas, 2 bots give 1, and 1 bot gives none. Chosen
        // indices are removed, so no bot is picked twice.
        var alphaBotsCount = (currentBots.Count + 1) / 3;
        for (int i = 0; i < alphaBotsCount; i++)
        {
            var id = ids[UnityEngine.Random.Range(0, ids.Count)];
            currentBots[id].Alpha = true;
            currentBots[id].BehaviorType = BotStrenght.BotBehaviorType.Agressive;
            ids.Remove(id);
        }

        // Extra aggressive non-alpha bots scale with KD; 2 alphas and KD 3 give (int)2.4 = 2,
        // capped by the bots left.
        var secondTypesOfBotsCount = (int)(alphaBotsCount * GetKillToDeath() / 2.5f);

        if (secondTypesOfBotsCount > ids.Count)
            secondTypesOfBotsCount = ids.Count;

        for (int i = 0; i < secondTypesOfBotsCount; i++)
        {
            var id = ids[UnityEngine.Random.Range(0, ids.Count)];
            currentBots[id].BehaviorType = BotStrenght.BotBehaviorType.Agressive;
            ids.Remove(id);
        }
    }

    /// <summary>
    /// Quadratic in difficulty and capped only above, at 1.1; defaults give 0.7 at 0 and 1.3 at 1,
    /// so the cap applies from about 0.67.
    /// </summary>
    public static float GetHealth(float difficulty)
    {
        Init();
        float value = calcCoefs["HealthA"] * difficulty * difficulty + calcCoefs["HealthB"] * difficulty + calcCoefs["HealthC"];
        if (value > 1.1f)
            value = 1.1f;
        return value;
    }

    /// <summary>
    /// Same shape and defaults as GetHealth, with its own coefficients.
    /// </summary>
    public static float GetDamage(float difficulty)
    {
        Init();
        float value = calcCoefs["DamageA"] * difficulty * difficulty + calcCoefs["DamageB"] * difficulty + calcCoefs["DamageC"];

        if (value > 1.1f)
            value = 1.1f;

        return value;
    }

    /// <summary>
    /// Not clamped; defaults give 1.0 at difficulty 1 and about 0.69 at 0.5.
    /// </summary>
    public static float GetDuelistDufficultyValue(float difficulty)
    {
        Init();
        return calcCoefs["DuelistDiffValA"] * difficulty * difficulty + calcCoefs["DuelistDiffValB"] * difficulty;
    }

    /// <summary>
    /// Polls the request every frame and gives up after about two seconds of frame time; on timeout
    /// or error nothing changes.
    /// </summary>
    static IEnumerator LoadFromGD()
    {
        float timeToLoad = 2f;
        bool failed = false;

        string url = "https://docs.google.com/spreadsheets/d/e/YOUR_SPREADSHEET_ID/pub?output=tsv";

        WWW www = new WWW(url);
        while (!www.isDone)
        {
            if (timeToLoad <= 0f)
            {
                failed = true;
                break;
            }

            timeToLoad -= Time.deltaTime;
            yield return null;
        }

        if (failed || !string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            DestroyLoadObject();
            yield break;
        }

        try
        {
            // Rows split on newline and columns on tab; the first column names the key, the second
            // holds the value, and comma decimals become dots. Any key may be set or added,
            // including Difficulty and the tier strengths.
            var rows = www.text.Split('\n');

            for (int i = 0; i < rows.Length; i++)
            {
                var words = rows[i].Split('\t');

                if (words.Length < 1 || string.IsNullOrEmpty(words[0]))
                    continue;

                switch (words[0])
                {
                    case "FirstBattle%":
                        {
                            firstBattleChance = ChancesToArray(words[1]);
                        }break;
                    case "SecondBattle%":
                        {
                            nextBattleChance = ChancesToArray(words[1]);
                        }break;
                    default:
                        {
                            try
                            {
                                // A value that fails to parse skips only that row.
                                if (calcCoefs.ContainsKey(words[0]))
                                    calcCoefs[words[0]] = Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                                else
                                    calcCoefs.Add(words[0], Convert.ToSingle(words[1].Replace(',', '.'), CultureInfo.InvariantCulture));
                            }
                            catch (Exception e)
                            {
                                //nothind no matter mistakes
                            }
                        } break;
                }
            }

            // Saved so the sheet's values also apply next session if that session's download
            // fails.
            SaveCoefs();
        }
        catch (Exception e)
        {
            //nothing :D
        }

        www.Dispose();
        DestroyLoadObject();
    }

    static void DestroyLoadObject()
    {
        if (loadObject != null)
            GameObject.Destroy(loadObject.gameObject);
    }

    static float[] firstBattleChance;
    static float[] nextBattleChance;

    /// <summary>
    /// Parses pipe-separated values and skips unparsable ones, so "0,3|0,4|x" gives [0.3, 0.4].
    /// Returns null when none parse, which GetBattleCoef treats as 0.5.
    /// </summary>
    static float[] ChancesToArray(string row)
    {
        string[] words = row.Split('|');

        List<float> chances = new List<float>();

        for (int i = 0; i < words.Length; i++)
        {
            try
            {
                chances.Add(Convert.ToSingle(words[i].Replace(',', '.'), CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                //nothing :D
            }
        }

        if (chances.Count > 0)
        {
            return chances.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Adds only missing keys, so stored and downloaded values take precedence over these defaults.
    /// </summary>
    static void CheckCalcCoefs()
    {
        if (calcCoefs == null)
            calcCoefs = new Dictionary<string, float>();

        if (!calcCoefs.ContainsKey("Difficulty"))
        {
            calcCoefs.Add("Difficulty", 0f); //increases until reached "allowed level", then idle
        }

        //tier strenght additions
        if (!calcCoefs.ContainsKey("Strenght0"))
        {
            calcCoefs.Add("Strenght0", 0f); //level 0
        }

        if (!calcCoefs.ContainsKey("Strenght1"))
        {
            calcCoefs.Add("Strenght1", 40f); //level 1
        }

        if (!calcCoefs.ContainsKey("Strenght2"))
        {
            calcCoefs.Add("Strenght2", 95f); //level 2
        }

        if (!calcCoefs.ContainsKey("Strenght3"))
        {
            calcCoefs.Add("Strenght3", 150f); //level 3
        }

        //tier strenght upper limits, cannot be bigger (tank strenght + StrMaxDelta)
        if (!calcCoefs.ContainsKey("StrMax0"))
        {
            calcCoefs.Add("StrMax0", 55f); //level 0
        }

        if (!calcCoefs.ContainsKey("StrMax1"))
        {
            calcCoefs.Add("StrMax1", 115f); //level 1
        }

        if (!calcCoefs.ContainsKey("StrMax2"))
        {
            calcCoefs.Add("StrMax2", 165f); //level 2
        }

        if (!calcCoefs.ContainsKey("StrMax3"))
        {
            calcCoefs.Add("StrMax3", 220f); //level 3
        }

        if (!calcCoefs.ContainsKey("StrMaxDelta"))
        {
            calcCoefs.Add("StrMaxDelta", 25f);
        }

        if (!calcCoefs.ContainsKey("StrRandMin"))
        {
            calcCoefs.Add("StrRandMin", -5f); //random strenght value
        }

        if (!calcCoefs.ContainsKey("StrRandMax"))
        {
            calcCoefs.Add("StrRandMax", 5f); //random strenght value
        }

        if (!calcCoefs.ContainsKey("StrRandKDCoef"))
        {
            calcCoefs.Add("StrRandKDCoef", 0.5f); //random strenght on kd coef, dependce of the (0;1) * rand delta (0;1 - max and min kd values while calculating), 
                                                  //1f - random is entirely dependent of kd, 0f - random independent of kd
        }

        if (!calcCoefs.ContainsKey("StrAdd"))
        {
            calcCoefs.Add("StrAdd", 0f); //additient val for all strenght calculations
        }

        if (!calcCoefs.ContainsKey("StrAlpha"))
        {
            calcCoefs.Add("StrAlpha", 10f); //additional layer of strenght 
        }

        if (!calcCoefs.ContainsKey("DiffDropA"))
        {
            calcCoefs.Add("DiffDropA", 0.0000065f); //difficulty reduction, squared
        }

        if (!calcCoefs.ContainsKey("DiffDropB"))
        {
            calcCoefs.Add("DiffDropB", 0.0005f); //difficulty reduction, linear
        }

        if (!calcCoefs.ContainsKey("DiffIncrA"))
        {
            calcCoefs.Add("DiffIncrA", 0.0000065f); //difficulty increase, squared
        }

        if (!calcCoefs.ContainsKey("DiffIncrB"))
        {
            calcCoefs.Add("DiffIncrB", 0.0005f); //difficulty increase, linear
        }

        if (!calcCoefs.ContainsKey("DiffAlpha"))
        {
            calcCoefs.Add("DiffAlpha", 0.15f); //additional layer of diff
        }

        if (!calcCoefs.ContainsKey("DiffMin"))
        {
            calcCoefs.Add("DiffMin", 0.2f); //minimum diff, below this the AI strenght will be decreased
        }

        if (!calcCoefs.ContainsKey("DiffMax"))
        {
            calcCoefs.Add("DiffMax", 0.8f); //maximum diff, above this the AI strenght will be upped
        }

        if (!calcCoefs.ContainsKey("StrDropA"))
        {
            calcCoefs.Add("StrDropA", 0f);
        }

        if (!calcCoefs.ContainsKey("StrDropB"))
        {
            calcCoefs.Add("StrDropB", 6.5f);
        }

        if (!calcCoefs.ContainsKey("StrIncrA"))
        {
            calcCoefs.Add("StrIncrA", 0f);
        }

        if (!calcCoefs.ContainsKey("StrIncrB"))
        {
            calcCoefs.Add("StrIncrB", 10f);
        }

        if (!calcCoefs.ContainsKey("ScoreDeltaA"))
        {
            calcCoefs.Add("ScoreDeltaA", 0.1f);
        }

        if (!calcCoefs.ContainsKey("HealthA"))
        {
            calcCoefs.Add("HealthA", 0f);
        }
        if (!calcCoefs.ContainsKey("HealthB"))
        {
            calcCoefs.Add("HealthB", 0.6f);
        }
        if (!calcCoefs.ContainsKey("HealthC"))
        {
            calcCoefs.Add("HealthC", 0.7f);
        }

        if (!calcCoefs.ContainsKey("DamageA"))
        {
            calcCoefs.Add("DamageA", 0f);
        }
        if (!calcCoefs.ContainsKey("DamageB"))
        {
            calcCoefs.Add("DamageB", 0.6f);
        }
        if (!calcCoefs.ContainsKey("DamageC"))
        {
            calcCoefs.Add("DamageC", 0.7f);
        }

        if (!calcCoefs.ContainsKey("DuelistDiffValA"))
        {
            calcCoefs.Add("DuelistDiffValA", -0.7f * 100f / 90f);
        }

        if (!calcCoefs.ContainsKey("DuelistDiffValB"))
        {
            calcCoefs.Add("DuelistDiffValB", 1.6f * 100f / 90f);
        }



        // Chance tables are not persisted; they get defaults here unless already set.
        if (firstBattleChance == null)
            firstBattleChance = new float[] { 0.3f, 0.4f, 0.5f };

        if (nextBattleChance == null)
            nextBattleChance = new float[] { 0.35f, 0.5f, 0.5f, 0.65f };
    }

    /// <summary>
    /// Before bot strength was ever raised, the starter table is indexed by wins: defaults give 0.3
    /// at 0 wins and 0.5 at 2. After that, the repeating table cycles by battles started since the
    /// first time this part ran; a recorded 10 and 15 now gives 5 % 4 = 1, so 0.5.
    /// </summary>
    public static float GetBattleCoef()
    {
        if(!PlayerPrefs.HasKey("BotStrenghtIncremented"))
        {
            if (firstBattleChance == null)
                return 0.5f;

            var wonBattles = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon);

            if (wonBattles < 0)
                wonBattles = 0;

            if (wonBattles < firstBattleChance.Length)
            {
                return firstBattleChance[wonBattles];
            }
        }


        if(nextBattleChance == null || nextBattleChance.Length == 0)
            return 0.5f;

        int battlesAfterEnd;

        // The starting battle count is recorded once and reused, so the cycle position carries
        // across sessions.
        if (PlayerPrefs.HasKey("BotDifficultyFirstBattleEnd"))
        {
            battlesAfterEnd = PlayerPrefs.GetInt("BotDifficultyFirstBattleEnd");
        }
        else
        {
            battlesAfterEnd = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart);
            PlayerPrefs.SetInt("BotDifficultyFirstBattleEnd", battlesAfterEnd);
        }

        var battlesFromEnd = (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart) - battlesAfterEnd;

        if (battlesFromEnd < 0)
            battlesFromEnd = 0;
        else
        battlesFromEnd %= nextBattleChance.Length;

        return nextBattleChance[battlesFromEnd];
    }

    /// <summary>
    /// Compares only wins against the starter table length, not whether strength was raised.
    /// </summary>
    public static bool IsStarterBattle()
    {
        return firstBattleChance != null && (int)PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchWon) < firstBattleChance.Length;
    }

    public static float GetBaseDifficulty()
    {
        Init();
        return calcCoefs["Difficulty"];
    }

    public static float GetBaseStrenght()
    {
        Init();
        return calcCoefs["Strenght" + TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class];
    }

    /// <summary>
    /// Failures are ignored, and the in-memory values stay in use.
    /// </summary>
    static void SaveCoefs()
    {
        try
        {
            var key = SavePrefs.SHA1(calcCoefsKey);
            var val = SavePrefs.SerializeToBytes(calcCoefs);
            var encryptedVal = SavePrefs.EncryptByRijndael(val);
            var hexVal = SavePrefs.ConvertToHex(encryptedVal);
            PlayerPrefs.SetString(key, hexVal);
        }
        catch (Exception e)
        {
            //nothing
        }
    }

    /// <summary>
    /// Deletes only the stored coefficients; calcCoefs in memory is left unchanged.
    /// </summary>
    static void ResetDifficulty()
    {
        SavePrefs.Init();
        var key = SavePrefs.SHA1(calcCoefsKey);
        PlayerPrefs.DeleteKey(key);
    }
}
