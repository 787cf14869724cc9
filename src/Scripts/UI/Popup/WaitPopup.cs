/*
 * Global wait indicator driven by static Show and Hide calls. On first Show, the single instance
 * is found in the scene or created from the "Prefab/WaitPopup" resource. It uses an
 * IElementAnimator on the same object when one exists and otherwise toggles the GameObject. Each
 * Show restarts an auto-hide that fires after hideDelay real-time seconds, regardless of time
 * scale. OnDestroy clears the instance, so the next Show finds or creates a new one.
 */
using System.Collections;
using UnityEngine;

public class WaitPopup : MonoBehaviour
{
    private static WaitPopup instance;

    private IElementAnimator animator;

    private Coroutine delayHideCoroutine;

    private static void GenerateWindow()
    {
        if (instance != null)
        {
            return;
        }
        instance = FindObjectOfType<WaitPopup>();
        if (instance == null)
        {
            GameObject popup = Instantiate(Resources.Load("Prefab/WaitPopup") as GameObject);
            instance = popup.GetComponent<WaitPopup>();
        }

        instance.animator = instance.GetComponent<IElementAnimator>();
        if (instance.animator != null)
        {
            instance.animator.Init(false);
        }
    }

    public static void Show(float hideDelay = 3f)
    {
        GenerateWindow();
        // Stopping the previous auto-hide means repeated Show calls extend the visible time
        // instead of letting an older timer hide it early.
        if (instance.delayHideCoroutine != null)
        {
            instance.StopCoroutine(instance.delayHideCoroutine);
        }
        if (instance.animator != null)
        {
            instance.animator.Show();
        }
        else
        {
            instance.gameObject.SetActive(true);
        }
        instance.delayHideCoroutine = instance.StartCoroutine(instance.DelayHide(hideDelay));
    }

    public static void Hide()
    {
        // Hide before any Show does nothing.
        if (instance == null)
        {
            return;
        }
        if (instance.delayHideCoroutine != null)
        {
            instance.StopCoroutine(instance.delayHideCoroutine);
        }
        if (instance.animator != null)
        {
            instance.animator.Hide(null);
        }
        else
        {
            instance.gameObject.SetActive(false);
        }
    }

    private IEnumerator DelayHide(float hideDelay)
    {
        // A real-time wait keeps counting while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(hideDelay);
        Hide();
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
