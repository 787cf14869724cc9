// The Dordevel example scenes, built in code as the editor would hold them.
using System;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Ui
{
    /// <summary>
    /// Makes a new object and gives it a RectTransform before any other component. With a null
    /// parent it stays at the scene root; with a parent, SetParent(parent, false) keeps its local
    /// values.
    /// </summary>
    public static GameObject Object(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    // A [SerializeField] private field, as the inspector sets it.
    public static void Serialized(object target, string field, object value)
    {
        // GetField with Instance and NonPublic finds only non-public instance fields visible on
        // the runtime type, so private fields of a base class are not found. A wrong name gives
        // null and SetValue then throws.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        // Returns the T component that Object added.
        return Object(name, parent, typeof(T)).GetComponent<T>();
    }

    public static Text Text(string name, Transform parent, string text)
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    public static Button Button(string name, Transform parent, string label, UnityAction onClick)
    {
        // A null label adds no Text child, and a null onClick adds no listener.
        var button = Object(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (label != null) Text("Text", button.transform, label);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    public static Transform Canvas(string name)
    {
        // Root canvas sized 1280 by 720, with a CanvasScaler.
        var canvas = Object(name, null, typeof(Canvas), typeof(CanvasScaler));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1280, 720);
        return canvas.transform;
    }

    public static void CameraAndEvents()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        // The EventSystem and StandaloneInputModule let the UI buttons receive input.
        new GameObject("EventSystem").AddComponent<EventSystem>().gameObject.AddComponent<StandaloneInputModule>();
    }

    public static T Screen<T>(Transform canvas, ElementAnimator.HideSideType type) where T : Component
    {
        // Object named after T with T and an ElementAnimator, sized to the full 1280 by 720
        // canvas. Show and hide use the same animation type.
        var go = Object(typeof(T).Name, canvas, typeof(T), typeof(ElementAnimator));
        ((RectTransform)go.transform).sizeDelta = new Vector2(1280, 720);
        var animator = go.GetComponent<ElementAnimator>();
        animator.ShowType = type;
        animator.HideType = type;
        return go.GetComponent<T>();
    }
}

public static class ExampleScenes
{
    public static void Register()
    {
        // Each scene name maps to the method that builds its objects.
        SceneManager.Register("ExampleScene", BuildFirst);
        SceneManager.Register("ExampleScene2", BuildSecond);
    }

    private static void BuildFirst()
    {
        Ui.CameraAndEvents();
        var canvas = Ui.Canvas("Canvas");

        var main = Ui.Screen<MainMenuScreen>(canvas, ElementAnimator.HideSideType.MoveTop);
        Ui.Text("Title", main.transform, "Main menu");
        Ui.Button("NextButton", main.transform, "Next", main.GoToNext);
        Ui.Button("PopupButton", main.transform, "Popup", main.ShowPopup);

        var second = Ui.Screen<SecondScreen>(canvas, ElementAnimator.HideSideType.MoveRight);
        // Only the second screen sets ShowNextAfterAnimation.
        second.ShowNextAfterAnimation = true;
        second.GetComponent<ElementAnimator>().Elastic = true;
        Ui.Text("Title", second.transform, "Second screen");
        Ui.Button("NextButton", second.transform, "Next", second.GoToNext);
        Ui.Button("BackButton", second.transform, "Back", second.GoBack);

        var popup = Ui.Screen<PopupExample>(canvas, ElementAnimator.HideSideType.Scale);
        popup.GetComponent<ElementAnimator>().Elastic = true;
        Ui.Text("Title", popup.transform, "Popup");
        Ui.Button("CloseButton", popup.transform, "Close", popup.Close);
        Ui.Button("NextButton", popup.transform, "Next", popup.GoNext);

        var panel = Ui.Screen<SuperButton>(canvas, ElementAnimator.HideSideType.MoveBottom);
        ((RectTransform)panel.transform).sizeDelta = new Vector2(200, 100);
        Ui.Text("Title", panel.transform, "Super button");
    }

    private static void BuildSecond()
    {
        Ui.CameraAndEvents();
        var canvas = Ui.Canvas("Canvas");

        var third = Ui.Screen<ThirdScreen>(canvas, ElementAnimator.HideSideType.Alpha);
        Ui.Text("Title", third.transform, "Third screen");
        Ui.Button("NextButton", third.transform, "Next", third.GoToNext);
        Ui.Button("BackButton", third.transform, "Back", third.GoBack);

        var forth = Ui.Screen<ForthScreen>(canvas, ElementAnimator.HideSideType.MoveLeft);
        // Only the fourth screen sets ShowFromHide; it slides with MoveLeft.
        forth.GetComponent<ElementAnimator>().ShowFromHide = true;
        Ui.Text("Title", forth.transform, "Forth screen");
        // On the fourth screen the Next button is labelled "Main menu".
        Ui.Button("NextButton", forth.transform, "Main menu", forth.GoToNext);
        Ui.Button("BackButton", forth.transform, "Back", forth.GoBack);
    }
}
