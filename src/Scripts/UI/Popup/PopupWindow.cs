/*
 * Keeps one shared popup. A Show finds a PopupWindow in the scene or instantiates the Resources
 * prefab, and only does so when none is held yet. Each Show then rewrites the texts, callbacks and
 * cancel-button visibility, resets Priority to 0 and shows the window. Ok runs the stored callback
 * instead of hiding, so a caller that passes onOk must close the popup itself. Destroying the
 * window clears the shared reference, so the next Show builds a new one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupWindow : Window
{
    public enum PopupType
    {
        Ok,
        Question
    }

    private static PopupWindow instance;

    public Text Title;
    public Text Message;
    public Text OkText;
    public Text CancelText;
    public GameObject CancelButton;

    private Action onOk;
    private Action onCancel;

    private static void GenerateWindow()
    {
        if (instance != null)
            return;
        instance = FindObjectOfType<PopupWindow>();
        if (instance == null)
        {
            GameObject popup = Instantiate(Resources.Load("Prefab/PopupWindow") as GameObject);
            instance = popup.GetComponent<PopupWindow>();
        }
        instance.Init(null);
    }

    public static void Show(string title, string message)
    {
        Show(title, message, PopupType.Ok, null, null);
    }

    public static void Show(string title, string message, int priority)
    {
        // Priority is assigned after the inner Show, because that call resets it to 0.
        Show(title, message, PopupType.Ok, null, null);
        instance.Priority = priority;
    }

    public static void Show(string title, string message, PopupType type, Action onOk, Action onCancel)
    {
        // The button labels come from the Localizator keys "ok" and "cancel".
        Show(title, message, Localizator.s("ok"), Localizator.s("cancel"), type, onOk, onCancel);
    }

    public static void Show(string title, string message, string okText, string cancelText, PopupType type, Action onOk, Action onCancel)
    {
        GenerateWindow();
        instance.Title.text = title;
        instance.Message.text = message;
        instance.OkText.text = okText;
        instance.CancelText.text = cancelText;
        instance.CancelButton.SetActive(type == PopupType.Question);
        instance.onOk = onOk;
        instance.onCancel = onCancel;
        instance.Priority = 0;
        instance.Show();
    }

    public static void HideStatic()
    {
        if (instance != null)
            instance.Hide();
    }

    public void Ok()
    {
        if (onOk != null)
            onOk();
        else
            Hide();
    }

    public void Cancel()
    {
        // The popup hides before onCancel runs, so the callback can open a new popup without it
        // being hidden.
        Hide();
        if (onCancel != null)
            onCancel();
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
