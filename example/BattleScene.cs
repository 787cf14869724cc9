// The battle scene: its objects built in code as the editor would hold them.
// Each part of the game adds its objects in its own file (a part of this class).
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class BattleScene
{
    public const string Name = "Battle";

    public static void Register()
    {
        SceneManager.Register(Name, Build);
    }

    private static void Build()
    {
        Ui.CameraAndEvents();
        var canvas = Ui.Canvas("Canvas");
        BuildBattle(canvas);
        BuildBattleTutorials(canvas);
        BuildBattleBots(canvas);
    }

    static partial void BuildBattle(Transform canvas);
    static partial void BuildBattleTutorials(Transform canvas);
    static partial void BuildBattleBots(Transform canvas);
}
