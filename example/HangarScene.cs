// The hangar scene, the game's first: its objects built in code as the editor would hold them.
// Each part of the game adds its objects in its own file (a part of this class).
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class HangarScene
{
    public const string Name = "Hangar";

    public static void Register()
    {
        SceneManager.Register(Name, Build);
    }

    private static void Build()
    {
        new GameObject("GameStart").AddComponent<GameStart>();
        Ui.CameraAndEvents();
        var canvas = Ui.Canvas("Canvas");
        BuildWidgets(canvas);
        BuildClans(canvas);
        BuildTechnologies(canvas);
        BuildShop(canvas);
        BuildExperience(canvas);
        BuildTutorials(canvas);
    }

    static partial void BuildWidgets(Transform canvas);
    static partial void BuildClans(Transform canvas);
    static partial void BuildTechnologies(Transform canvas);
    static partial void BuildShop(Transform canvas);
    static partial void BuildExperience(Transform canvas);
    static partial void BuildTutorials(Transform canvas);
}
