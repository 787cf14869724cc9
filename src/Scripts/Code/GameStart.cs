using Dordevel.UI;
using UnityEngine;

//Запуск игры: объект сцены ангара, инициализирует системы до остальных скриптов
public class GameStart : MonoBehaviour
{
    void Awake()
    {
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
}
