/*
 * Publishes its scene references as statics in Awake, so other scripts can read them in their own
 * Start or later. In Start, and only when a fight UI is assigned, it initializes that UI and gives
 * each duelist the difficulty at its index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Мир сцены: свет; в бою - машина игрока, дуэлянты, точка старта и контроллер игры, на старте запускает интерфейс боя и сложность ботов-дуэлянтов
public class WorldController : MonoBehaviour
{
    [Serializable]
    public class TankDuelist
    {
        public MapActiveObject MapActiveObject;
        public BotDifficultyParams Difficulty;
    }

    public Light Light;
    public MapActiveObject Player;
    public List<TankDuelist> Duelists;
    public Vector3 StartPosition;
    public GameController GameController;
    public FightUI.FightUI FightUI;
    public Transform CameraTransform;

    public static Light WorldLight { get; private set; }
    public static MapActiveObject PlayerMachine { get; private set; }
    public static List<TankDuelist> TankDuelistList { get; private set; }

    void Awake()
    {
        WorldLight = Light;
        PlayerMachine = Player;
        TankDuelistList = Duelists;
    }

    void Start()
    {
        if (FightUI != null)
        {
            FightUI.Init(this, CameraTransform);
            var bots = BotDifficulty.InitializeBotDifficulty(Duelists.Count);
            for (int i = 0; i < Duelists.Count; i++)
                Duelists[i].Difficulty = bots[i];
        }
    }
}
