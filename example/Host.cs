// The host program: Unity's part. It registers the scenes and prefabs, loads the first scene,
// runs the frame loop and reads typed commands from standard input.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Start loads this scene, so the hangar is built first.
    /// </summary>
    public const string FirstScene = HangarScene.Name;
    /// <summary>
    /// Application.quitting sets this, whether the quit came from the quit command or from Main.
    /// Setting it stops the input loop.
    /// </summary>
    public static bool Quit;

    /// <summary>
    /// Commands are read one line at a time until quitting or end of input. An exception from a
    /// command is logged and the loop goes on. InnerException unwraps the TargetInvocationException
    /// that the reflective Invoke of open throws.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while (!Quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                var output = Execute(line);
                if (output.Length > 0) Console.Write(output);
            }
            catch (Exception e)
            {
                Debug.LogError(e.InnerException ?? e);
            }
        }
        // End of input without a quit still quits the application, so its quitting handlers run.
        if (!Quit) Application.Quit();
    }

    public static void Start()
    {
        Quit = false;
        Application.quitting += () => Quit = true;
        ExampleScenes.Register();
        HangarScene.Register();
        BattleScene.Register();
        SceneManager.LoadScene(FirstScene);
        // One frame runs right after the load, before the first command is read.
        Frame();
    }

    // A device's frame takes real time, in which the database's replies arrive: the host waits for them before each frame
    private static void Frame()
    {
        DataBaseManager.CompleteRequests();
        EngineLoop.Frame();
    }

    public static string Execute(string line)
    {
        // The line splits into at most three parts, so the text of type keeps its spaces: "type
        // Canvas/Name John Smith" gives type, Canvas/Name and "John Smith". A command without its
        // argument throws IndexOutOfRangeException, which Main logs.
        var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        switch (parts[0])
        {
            case "click":
                return Click(parts[1]);
            case "type":
                var input = Find(parts[1])?.GetComponent<InputField>();
                if (input == null) return "no input field " + parts[1] + "\n";
                input.text = parts.Length > 2 ? parts[2] : "";
                return "";
            case "wait":
                float seconds = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                // The frame count is seconds / FrameTime, rounded, and at least one. For example,
                // wait 0.5 at fps 60 runs 30 frames, and wait 0 runs one frame.
                for (int frame = Math.Max(1, (int)Math.Round(seconds / EngineLoop.FrameTime)); frame > 0; frame--) Frame();
                return "";
            case "fps":
                EngineLoop.FrameTime = 1f / float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                return "";
            case "screen":
                return Screen();
            case "open":
                // The screen type is matched by its short name in the assembly of AbstractScreen,
                // and the first match wins. Show<T> is called through reflection because the type
                // is known only at run time, with no args and with the optional third part as the
                // scene name.
                var type = typeof(AbstractScreen).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[1]);
                if (type == null) return "no screen " + parts[1] + "\n";
                typeof(ScreenController).GetMethod("Show").MakeGenericMethod(type)
                    .Invoke(null, new object[] { null, parts.Length > 2 ? parts[2] : null });
                return "";
            case "scene":
                SceneManager.LoadScene(parts[1]);
                return "";
            case "back":
                ScreenController.OnBackPressed();
                return "";
            case "quit":
                Application.Quit();
                return "";
            default:
                return "commands: click <path>, type <path> <text>, wait <seconds>, fps <n>, screen, open <Screen> [scene], scene <name>, back, quit\n";
        }
    }

    public static GameObject Find(string path)
    {
        // GameObject.Find finds only active objects; a path with slashes is matched through the
        // hierarchy.
        return GameObject.Find(path);
    }

    // A tap: pointer down and up on the object, then its Button or Toggle.
    public static string Click(string path)
    {
        var go = Find(path);
        if (go == null) return "no active object " + path + "\n";
        var data = new PointerEventData();
        foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
        foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
        var button = go.GetComponent<Button>();
        // onClick runs only for an interactable, enabled Button, as a real tap would.
        if (button != null && button.interactable && button.enabled) button.onClick.Invoke();
        var toggle = go.GetComponent<Toggle>();
        // A toggle flips, except an on toggle in a group that forbids switching off, which stays
        // on. For isOn true with allowSwitchOff false, the value is false || true, which is true.
        if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn || (toggle.group != null && !toggle.group.allowSwitchOff);
        return "";
    }

    public static string Screen()
    {
        var sb = new StringBuilder();
        // FindObjectsOfType(false) returns only active objects. Only roots are kept, so Print
        // walks each tree once.
        foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>(false).Where(t => t.parent == null))
        {
            Print(root, sb);
        }
        return sb.ToString();
    }

    private static void Print(Transform t, StringBuilder sb)
    {
        // An inactive object skips its whole subtree, as on screen.
        if (!t.gameObject.activeInHierarchy) return;
        var parts = new StringBuilder();
        var text = t.GetComponent<Text>();
        if (text != null) parts.Append(" \"" + text.text + "\"");
        var image = t.GetComponent<Image>();
        if (image != null)
        {
            parts.Append(" [image " + (image.sprite != null ? image.sprite.name : "-"));
            // Fill is printed only when the image is partly filled: 0.5 gives " fill 0.5".
            if (image.fillAmount < 1f) parts.Append(" fill " + image.fillAmount.ToString("0.##"));
            parts.Append("]");
        }
        var input = t.GetComponent<InputField>();
        if (input != null) parts.Append(" [input \"" + input.text + "\"]");
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null) parts.Append(toggle.isOn ? " [on]" : " [off]");
        var button = t.GetComponent<Button>();
        if (button != null) parts.Append(button.interactable ? " [button]" : " [button, not interactable]");
        // Only objects with text, an image, an input field, a toggle or a button get a line, made
        // of the path and then their parts, such as " [image -] [button]". Children are visited
        // even when the parent prints nothing.
        if (parts.Length > 0) sb.Append(t.gameObject.GetPath()).Append(parts).Append('\n');
        foreach (Transform child in t) Print(child, sb);
    }
}
