using Dordevel.UI;
using UnityEngine;

//Запуск игры: объект сцены ангара, один раз за запуск инициализирует системы до остальных скриптов и остаётся во всех сценах
public class GameStart : MonoBehaviour
{
    private static GameStart _instance;

    void Awake()
    {
        if (_instance != null)
            return;
        _instance = this;
        DontDestroyOnLoad(gameObject);
        SynchronizedTime.Init();
        StaticData.Load();
        PlayerStatsCounter.Init();
        BotDifficulty.Init();
        WeaponList.Init();
        DataBasePing.Init();
        AmplitudeParams.SetParams();
        Debug.Log("Player " + StaticData.PlayerParams.Name + ", level " + StaticData.PlayerParams.Level +
                  ", tank " + StaticData.PlayerParams.TankID + ", money " + PlayerInfo.Get(PlayerInfo.Param.Money) +
                  ", time " + SynchronizedTime.Time.ToString("u") + ", days played " + SynchronizedTime.DaysPlayed);
    }

    void Start()
    {
        ScreenController.Init<TechnoWindow>();
        FindObjectOfType<ExperienceWindow>(true).Init();
    }

    void OnApplicationQuit()
    {
        Save();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            Save();
    }

    //Сохраняет объект первого запуска; объекты следующих загрузок ангара не сохраняют
    private void Save()
    {
        if (_instance != this)
            return;
        StaticData.Save();
        PlayerStatsCounter.Save();
    }
}
