/*
 * Tutorial panel that presents a received tank in steps. Show sets the icon and name, then shows
 * the panel and the class element. The first NextStep hides the class element and shows the bought
 * popup once that hide ends. The next NextStep hides the whole panel, invoking OnStartHide first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialGetTank : MonoBehaviour
{
    public Action OnStartHide;

    [SerializeField]
    private Image tankIcon;
    [SerializeField]
    private Text tankName;
    [SerializeField]
    private BasePopup tankBought;
    [SerializeField]
    private ElementAnimator tankClass;

    private BasePopup animator;
    private bool initialized;


    /// <summary>
    /// Guarded by a flag, so the Init calls from Show and from the container set up the animators
    /// only once.
    /// </summary>
    public void Init()
    {
        if (initialized)
        {
            return;
        }
        animator = GetComponent<BasePopup>();
        animator.Init(false);
        animator.InstantHide();
        tankBought.Init(false);
        tankBought.InstantHide();
        tankClass.Init(false);
        tankClass.InstantHide();
        initialized = true;
    }

    public void Show(Sprite tankIcon, string tankName)
    {
        Init();
        this.tankIcon.sprite = tankIcon;
        this.tankName.text = tankName;
        if (animator != null)
        {
            animator.Show();
        }
        else
        {
            gameObject.SetActive(true);
        }
        tankClass.Show();
    }

    public void NextStep()
    {
        // While the bought popup is not active, the class element hides and its OnHide callback
        // then shows the popup. Once the popup is active and enabled, the next call hides the
        // panel.
        if (!tankBought.isActiveAndEnabled)
        {
            tankClass.OnHide = () => tankBought.Show();
            tankClass.Hide();
        }
        else
        {
            Hide();
        }
    }

    public void Hide()
    {
        if (OnStartHide != null)
        {
            OnStartHide();
        }
        if (animator != null)
        {
            animator.Hide(null);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
