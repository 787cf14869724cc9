/*
 * Lazily created singleton overlay that shows a connection message. Show finds an existing
 * instance in the scene or instantiates the prefab from Resources, then sets the text. It reveals
 * the window through its IElementAnimator if present, otherwise by activating the object. Hide
 * does nothing before a first Show. OnDestroy clears the static reference, so the next Show builds
 * the window again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectingWindow : MonoBehaviour
{
    #region static things

    private static ConnectingWindow instance;

    static void GenerateWindow()
    {
        if (instance != null)
            return;
        instance = FindObjectOfType<ConnectingWindow>();
        if (instance == null)
        {
            GameObject g = Instantiate(Resources.Load("Prefab/ConnectingWindow") as GameObject);
            instance = g.GetComponent<ConnectingWindow>();
        }

        instance.animator = instance.GetComponent<IElementAnimator>();
        if (instance.animator != null)
            instance.animator.Init(false);
    }

    public static void Show(string message)
    {
        GenerateWindow();
        instance.Message.text = message;

        if (instance.animator != null)
            instance.animator.Show();
        else
            instance.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        if (instance == null)
            return;
        if (instance.animator != null)
            instance.animator.Hide();
        else
            instance.gameObject.SetActive(false);
    }

    #endregion

    public Text Message;

    private IElementAnimator animator;

    private void OnDestroy()
    {
        instance = null;
    }
}
