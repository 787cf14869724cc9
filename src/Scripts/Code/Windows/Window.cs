/*
 * Shows and hides a window through an IElementAnimator on the same object when one exists, and
 * otherwise by toggling the object; Active records the requested state. Init must run first,
 * because it looks up the animator and starts the window hidden.
 */
using UnityEngine;

public class Window : MonoBehaviour
{
    public int Priority;

    private IElementAnimator animator;

    public bool Active { get; private set; }

    public void Init(WindowController controller)
    {
        animator = GetComponent<IElementAnimator>();
        if (animator != null)
        {
            animator.Init();
            animator.InstantHide();
        }
        else
        {
            gameObject.SetActive(false);
        }
        Active = false;
    }

    public void Show()
    {
        Active = true;
        if (animator != null)
            animator.Show();
        else
            gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        Active = false;
        if (animator != null)
            animator.Hide();
        else
            gameObject.SetActive(false);
    }
}
