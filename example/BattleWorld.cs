// The battle's objects: the world (light, game controller, the player's tank with its weapons, two duelists, camera
// control, auto-target, the company mission and its targets), the FightUI with all its parts, the mission panel, the
// pause window, the prefabs of the hit warning and the mission message, and BattleEvents: buttons for the calls of the
// battle scripts that are not in the sources (hits, damage, scoring, a destroyed mission target, a mission message).
using FightUI;
using UnityEngine;
using UnityEngine.UI;

public static partial class BattleScene
{
    /// <summary>
    /// Builds the battle's world, FightUI, mission panel, pause window and test buttons under the
    /// canvas. The steps run in this order because later ones take what earlier ones return: the
    /// camera, the player's TankController and the mission controller.
    /// </summary>
    static partial void BuildBattle(Transform canvas)
    {
        // Both paths get builder methods, not built objects, so each prefab is made only when its
        // builder is called.
        Resources.RegisterPrefab("Prefab/Game/FightUI/HitWarning", HitWarningPrefab);
        Resources.RegisterPrefab("Prefab/Game/FightUI/MissionMessage", MissionMessagePrefab);

        // Takes the camera that Ui.CameraAndEvents made in Build before this method ran.
        // FindObjectOfType returns null when no Camera exists, and reading .transform would then
        // throw.
        var camera = Object.FindObjectOfType<Camera>().transform;
        var world = new GameObject("World");
        // The WorldController sits on the World object and is filled field by field below. The
        // light, game controller, camera, player, duelists and FightUI are all stored in its
        // fields.
        var controller = world.AddComponent<WorldController>();
        controller.Light = new GameObject("Directional Light").AddComponent<Light>();
        controller.Light.transform.SetParent(world.transform);
        controller.GameController = world.AddComponent<GameController>();
        controller.CameraTransform = camera;
        controller.Player = PlayerTank(world.transform);
        controller.Duelists = new System.Collections.Generic.List<WorldController.TankDuelist>();
        // Builds two duelists. Each name is read by index from
        // TankDuelistNames.Instant.FakePlayerParams, so that list needs at least two entries.
        for (int i = 0; i < 2; i++)
        {
            var duelist = MapObject(TankDuelistNames.Instant.FakePlayerParams[i].Name, world.transform, DestroybleObject.Faction.Enemy);
            // 10 * i - 5 gives x = -5 for the first duelist and x = 5 for the second, both 30
            // units along z.
            duelist.transform.position = new Vector3(10 * i - 5, 0, 30);
            // Only MapActiveObject is set on each TankDuelist; its other members keep their
            // defaults.
            controller.Duelists.Add(new WorldController.TankDuelist { MapActiveObject = duelist });
        }
        var cameraControll = new GameObject("CameraControll").AddComponent<TankCameraControll>();
        cameraControll.transform.SetParent(world.transform);
        // The camera control is built inactive. It is handed to the FightUI below rather than
        // stored on the WorldController.
        cameraControll.gameObject.SetActive(false);
        var autoTarget = new GameObject("AutoTarget").AddComponent<AutoTargetController>();
        autoTarget.transform.SetParent(world.transform);

        // FightUIObject needs the camera control and auto-target built just above.
        var fightUI = FightUIObject(canvas, cameraControll, autoTarget);
        controller.FightUI = fightUI;
        var missions = Missions(world.transform);
        MissionPanel(canvas, missions);
        PauseWindowObject(canvas);
        // The TankController comes from the player tank, which PlayerTank gave one. The Damage
        // test button calls this same component.
        Events(canvas, camera, controller.Player.GetComponent<TankController>(), missions);
    }

    /// <summary>
    /// Every map object here comes from this factory: a named child of the given parent with a
    /// faction. Only the player's Type is changed afterwards.
    /// </summary>
    private static MapActiveObject MapObject(string name, Transform parent, DestroybleObject.Faction faction)
    {
        var mapObject = new GameObject(name).AddComponent<MapActiveObject>();
        mapObject.transform.SetParent(parent);
        mapObject.faction = faction;
        return mapObject;
    }

    private static MapActiveObject PlayerTank(Transform world)
    {
        var tank = MapObject("PlayerTank", world, DestroybleObject.Faction.Friend);
        tank.Type = DestroybleObject.ObjectType.CurrentPlayer;
        tank.gameObject.AddComponent<Rigidbody>();
        tank.gameObject.AddComponent<TankController>();
        // The array order is the slot order: entry i becomes weapon slot i and a child object
        // named after its type.
        var types = new[] { Weapon.WeaponType.Machingun, Weapon.WeaponType.Maingun, Weapon.WeaponType.Rocket };
        var weapons = tank.gameObject.AddComponent<WeaponController>();
        weapons.Weapons = new WeaponController.WeaponSlot[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            var weaponObject = new GameObject(types[i].ToString()).AddComponent<WeaponObject>();
            weaponObject.transform.SetParent(tank.transform);
            weaponObject.FirePoint = new GameObject("FirePoint").transform;
            weaponObject.FirePoint.SetParent(weaponObject.transform);
            // i - 1 puts the three fire points at x = -1, 0 and 1, each one unit up and two
            // forward of its weapon.
            weaponObject.FirePoint.localPosition = new Vector3(i - 1, 1, 2);
            weapons.Weapons[i] = new WeaponController.WeaponSlot { Type = types[i], WeaponObject = weaponObject };
        }
        return tank;
    }

    private static FightUI.FightUI FightUIObject(Transform canvas, TankCameraControll cameraControll, AutoTargetController autoTarget)
    {
        // The CanvasGroup and FightUI are added to one object, so FadeCanvasGroup points at the
        // FightUI's own group.
        var ui = Ui.Object("FightUI", canvas, typeof(CanvasGroup), typeof(FightUI.FightUI)).GetComponent<FightUI.FightUI>();
        ui.FadeCanvasGroup = ui.GetComponent<CanvasGroup>();
        ui.CameraControll = cameraControll;
        ui.AutoTargetController = autoTarget;
        // The cast holds because Ui.Object gives every object a RectTransform.
        ui.MoveControlField = (RectTransform)Ui.Object("MoveControlField", ui.transform).transform;
        ui.MoveControl = Ui.Add<PersMove>("MoveControl", ui.MoveControlField);
        ui.WeaponCursorParent = Ui.Object("WeaponCursors", ui.transform).transform;
        // Three cursor objects are made under WeaponCursorParent. None is stored in a FightUI
        // field, so they are reachable only as that parent's children.
        for (int i = 0; i < 3; i++)
        {
            var cursor = Ui.Object("Cursor" + i, ui.WeaponCursorParent, typeof(Image), typeof(WeaponCursorObject)).GetComponent<WeaponCursorObject>();
            cursor.Icon = cursor.GetComponent<Image>();
        }
        ui.MachinegunShot = ShotButtonObject("MachinegunShot", ui.transform);
        ui.SpecialShot = ShotButtonObject("SpecialShot", ui.transform);
        ui.ActionButton = ShotButtonObject("ActionButton", ui.transform);
        ui.TankRecover = Ui.Add<TankRecover>("TankRecover", ui.transform);
        ui.AutotargetSupport = Ui.Add<AutotargetSupport>("AutotargetSupport", ui.transform);

        // The LevelTimer sits on the top panel's canvas, while its three texts sit under the
        // TopPanel's Timer object.
        var topCanvas = Ui.Object("TopPanelCanvas", ui.transform, typeof(Canvas), typeof(LevelTimer));
        ui.TopPanel = Ui.Add<TopPanel>("TopPanel", topCanvas.transform);
        ui.TopPanel.HealthBar = Ui.Add<Image>("HealthBar", ui.TopPanel.transform);
        ui.TopPanel.Name = Ui.Text("Name", ui.TopPanel.transform, "");
        var timer = topCanvas.GetComponent<LevelTimer>();
        var timerTexts = Ui.Object("Timer", ui.TopPanel.transform).transform;
        timer.Minutes = Ui.Text("Minutes", timerTexts, "");
        timer.Seporate = Ui.Text("Seporate", timerTexts, "");
        timer.Seconds = Ui.Text("Seconds", timerTexts, "");
        ui.TopPanel.LevelTimer = timer;

        ui.BinocularsPanel = Ui.Add<BinocularsPanel>("BinocularsPanel", ui.transform);
        ui.BinocularsPanel.HealthBar = Ui.Add<Image>("HealthBar", ui.BinocularsPanel.transform);
        ui.BinocularsPanel.WeaponIcon = Ui.Add<Image>("WeaponIcon", ui.BinocularsPanel.transform);
        ui.BinocularsPanel.Reload = Ui.Text("Reload", ui.BinocularsPanel.transform, "Reloading").gameObject;
        Ui.Button("CloseButton", ui.BinocularsPanel.transform, "Close", () => ui.ShowBinoculars(false));
        // BinocularsButton stores the button's GameObject, not the Button component.
        ui.BinocularsButton = Ui.Button("BinocularsButton", ui.transform, "Binoculars", () => ui.ShowBinoculars(true)).gameObject;

        ui.TargetDamage = Ui.Add<TargetDamage>("TargetDamage", ui.transform);
        Ui.Text("Damage", ui.TargetDamage.transform, "");
        ui.UpperIndicatorScore = Ui.Add<UpperIndicatorScore>("UpperIndicatorScore", ui.transform);
        ui.UpperIndicatorScore.Value = Ui.Text("Value", ui.UpperIndicatorScore.transform, "");
        ui.PauseButton = Ui.Button("PauseButton", ui.transform, "Pause", ui.PauseShow);
        // Built without Ui.Button because this button also needs an EasyHideAnimator. That
        // animator, not the Button, goes into StatisticsButton.
        var statistics = Ui.Object("StatisticsButton", ui.transform, typeof(Image), typeof(EasyHideAnimator), typeof(Button));
        Ui.Text("Text", statistics.transform, "Statistics");
        statistics.GetComponent<Button>().onClick.AddListener(ui.ShowStatistics);
        ui.StatisticsButton = statistics.GetComponent<EasyHideAnimator>();
        // The whole FightUI is left inactive. The tutorial code still finds it through
        // GetComponentInChildren(true), which includes inactive objects.
        ui.gameObject.SetActive(false);
        return ui;
    }

    private static ShotButton ShotButtonObject(string name, Transform parent)
    {
        var button = Ui.Add<ShotButton>(name, parent);
        button.Icon = Ui.Add<Image>("Icon", button.transform);
        button.Reload = Ui.Add<Image>("Reload", button.transform);
        return button;
    }

    private static WorldMissionController Missions(Transform world)
    {
        var missions = new GameObject("Missions").AddComponent<WorldMissionController>();
        missions.transform.SetParent(world);
        // Primary targets: two towers to destroy and one truck to save.
        missions.Targets = new[]
        {
            Mission(missions.transform, "DestroyTowers", WorldMissionController.MissionTarget.ActionType.Destroy, "Tower", 2),
            Mission(missions.transform, "SaveConvoy", WorldMissionController.MissionTarget.ActionType.Save, "Truck", 1)
        };
        // Secondary targets: two jeeps to destroy.
        missions.SecondaryTargets = new[]
        {
            Mission(missions.transform, "DestroyJeeps", WorldMissionController.MissionTarget.ActionType.Destroy, "Jeep", 2)
        };
        // Init runs only after both target arrays are set.
        missions.Init();
        return missions;
    }

    private static WorldMissionController.MissionTarget Mission(Transform parent, string description,
        WorldMissionController.MissionTarget.ActionType action, string target, int count)
    {
        // Rewards is an empty array rather than null, so code that walks it gets no entries.
        var mission = new WorldMissionController.MissionTarget
        {
            Description = description,
            TargetAction = action,
            Target = new MapActiveObject[count],
            Rewards = new Price[0]
        };
        for (int i = 0; i < count; i++)
        {
            // Destroy targets are Enemy and any other action gives Friend. Names count from 1,
            // e.g. "Tower1" and "Tower2".
            var faction = action == WorldMissionController.MissionTarget.ActionType.Destroy ? DestroybleObject.Faction.Enemy : DestroybleObject.Faction.Friend;
            mission.Target[i] = MapObject(target + (i + 1), parent, faction);
        }
        return mission;
    }

    private static void MissionPanel(Transform canvas, WorldMissionController missions)
    {
        var panel = Ui.Object("MissionInfoPanel", canvas, typeof(Image), typeof(Button), typeof(MissionInfoPanel)).GetComponent<MissionInfoPanel>();
        panel.GetComponent<Button>().onClick.AddListener(panel.Show);
        panel.Icon = Ui.Add<Image>("Icon", panel.transform);
        panel.MissionTextParent = Ui.Object("MissionText", panel.transform).transform;
        // Six mission text rows are built up front, each with an icon and a 380 by 30 text.
        for (int i = 0; i < 6; i++)
        {
            var line = Ui.Add<MissionInfoString>("String" + i, panel.MissionTextParent);
            line.Icon = Ui.Add<Image>("Icon", line.transform);
            line.Text = Ui.Text("Text", line.transform, "");
            line.Text.rectTransform.sizeDelta = new Vector2(380, 30);
        }
        // BaseSize 80 by 80 and FullSize 400 by 80 differ only in width.
        panel.BaseSize = new Vector2(80, 80);
        panel.FullSize = new Vector2(400, 80);
        panel.RedPoint = Resources.Load<Sprite>("Icons/Missions/RedPoint");
        panel.OrangePoint = Resources.Load<Sprite>("Icons/Missions/OrangePoint");
        panel.GreenPoint = Resources.Load<Sprite>("Icons/Missions/GreenPoint");
        // Init receives the mission controller only after the icons, rows and point sprites are
        // set.
        panel.Init(missions);
    }

    private static void PauseWindowObject(Transform canvas)
    {
        var pause = Ui.Object("PauseWindow", canvas, typeof(Image), typeof(PauseWindow)).GetComponent<PauseWindow>();
        pause.ShowType = pause.HideType = ElementAnimator.HideSideType.Scale;
        Ui.Text("Title", pause.transform, "Pause");
        Ui.Button("ContinueButton", pause.transform, "Continue", pause.Hide);
        // The pause window starts inactive; its Continue button calls Hide.
        pause.gameObject.SetActive(false);
    }

    private static void Events(Transform canvas, Transform camera, TankController tank, WorldMissionController missions)
    {
        var events = Ui.Object("BattleEvents", canvas).transform;
        // Each hit point lies 10 units from the camera: ahead along forward, behind along
        // -forward, left along -right and right along right.
        Ui.Button("HitFront", events, null, () => HitWarning.ShowHitByPoint(camera.position + camera.forward * 10));
        Ui.Button("HitBack", events, null, () => HitWarning.ShowHitByPoint(camera.position - camera.forward * 10));
        Ui.Button("HitLeft", events, null, () => HitWarning.ShowHitByPoint(camera.position - camera.right * 10));
        Ui.Button("HitRight", events, null, () => HitWarning.ShowHitByPoint(camera.position + camera.right * 10));
        // Each click calls Damage with 0.25 on the player tank.
        Ui.Button("Damage", events, null, () => tank.Damage(0.25f));
        Ui.Button("Experience", events, null, () => DeathmatchStatistics.AddValue(WorldController.PlayerMachine, DeathmatchStatistics.StatParamType.Experience, 25f));
        Ui.Button("MissionMessage", events, null, () =>
        {
            // Each click assigns the callbacks with =, replacing whatever was set before.
            MissionMessage.OnShow = () => Debug.Log("MissionMessage shown");
            MissionMessage.OnHide = () => Debug.Log("MissionMessage hidden");
            MissionMessage.Show(Localizator.s("DestroyTowers"), Localizator.s("PrimaryTarget"), 3f);
        });
        Ui.Button("DestroyTarget", events, null, () =>
        {
            // Walks primary targets, then secondary ones. The first object whose isActive is true
            // is deactivated and reported through MissionStateChange, then the loop returns. Each
            // click handles at most one object, and a click with none active does nothing.
            foreach (var mission in new[] { missions.Targets, missions.SecondaryTargets })
                foreach (var target in mission)
                    foreach (var mapObject in target.Target)
                        if (mapObject.isActive)
                        {
                            mapObject.gameObject.SetActive(false);
                            missions.MissionStateChange(mapObject);
                            return;
                        }
        });
    }

    private static GameObject HitWarningPrefab()
    {
        var warning = Ui.Object("HitWarning", null, typeof(HitWarning));
        foreach (var side in new[] { "top", "bottom", "left", "right" })
        {
            // Each side gets an Image named with a capital first letter ("top" becomes "Top"). It
            // is written into HitWarning's non-public field with the lowercase name.
            Ui.Serialized(warning.GetComponent<HitWarning>(), side, Ui.Add<Image>(char.ToUpper(side[0]) + side.Substring(1), warning.transform));
        }
        return warning;
    }

    private static GameObject MissionMessagePrefab()
    {
        var root = Ui.Object("MissionMessage", null, typeof(MissionMessage));
        // The TutorialMessage sits on a child, Message, and is written into the root
        // MissionMessage's private tutorialMessage field.
        var message = Ui.Object("Message", root.transform, typeof(Image), typeof(TutorialMessage)).GetComponent<TutorialMessage>();
        message.ShowType = message.HideType = ElementAnimator.HideSideType.Scale;
        message.MessageText = Ui.Text("MessageText", message.transform, "");
        message.SecondText = Ui.Text("SecondText", message.transform, "");
        Ui.Serialized(root.GetComponent<MissionMessage>(), "tutorialMessage", message);
        return root;
    }
}
