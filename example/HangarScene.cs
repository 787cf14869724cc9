// The hangar scene, the game's first: its objects built in code as the editor would hold them.
// Each part of the game adds its objects in its own file (a part of this class).
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class HangarScene
{
    public const string Name = "Hangar";

    public static void Register()
    {
        // Host.Start registers this before it loads FirstScene, which is this Name, so Build runs
        // as the first scene loads.
        SceneManager.Register(Name, Build);
    }

    private static void Build()
    {
        // Unity calls Awake during AddComponent on an active object, so the one-time setup in
        // GameStart runs before any of the objects below are built.
        new GameObject("GameStart").AddComponent<GameStart>();
        Ui.CameraAndEvents();
        // This needs the camera that CameraAndEvents creates; without one, FindObjectOfType
        // returns null and this line throws.
        var camera = Object.FindObjectOfType<Camera>().gameObject.AddComponent<HungarCamera>();
        camera.Positions = new Transform[3];
        foreach (HungarCamera.CameraPositionType type in System.Enum.GetValues(typeof(HungarCamera.CameraPositionType)))
        {
            var point = new GameObject("Camera" + type).transform;
            // Right gives (5, 1, -10), Top gives (0, 5, -10), and any other position gives (0, 1,
            // -10). Each point is stored at its enum value, so every enum value must lie in 0..2.
            point.position = new Vector3(type == HungarCamera.CameraPositionType.Right ? 5 : 0, type == HungarCamera.CameraPositionType.Top ? 5 : 1, -10);
            camera.Positions[(int)type] = point;
        }
        camera.transform.position = camera.Positions[0].position;
        var canvas = Ui.Canvas("Canvas");
        BuildWidgets(canvas);
        BuildClans(canvas);
        BuildTechnologies(canvas);
        BuildShop(canvas);
        BuildExperience(canvas);
        BuildTutorials(canvas);
        BuildSocial(canvas);
        BuildRemoteParams(canvas);
    }

    static partial void BuildWidgets(Transform canvas);
    static partial void BuildClans(Transform canvas);
    static partial void BuildTechnologies(Transform canvas);
    static partial void BuildShop(Transform canvas);
    static partial void BuildExperience(Transform canvas);
    static partial void BuildTutorials(Transform canvas);
    static partial void BuildSocial(Transform canvas);
    static partial void BuildRemoteParams(Transform canvas);
}
