/*
 * Shows a two-choice popup that stores the callbacks from each Show and runs one of them when the
 * chosen button hides it. When an IElementAnimator is on the same object it handles showing and
 * hiding; otherwise the object is just activated or deactivated. Init must run before Show.
 */
using System;
using UnityEngine;

public class AutorizationErrorWindow : MonoBehaviour
{
	private Action onAgree;
	private Action onDisagree;

  private IElementAnimator animator;

  public void Init()
  {
    animator = GetComponent<IElementAnimator>();
	  if (animator != null)
	  {
		  animator.Init();
      animator.InstantHide();
	  }
  }

	public void Show(Action onAgree, Action onDisagree)
	{
    this.onAgree = onAgree;
    this.onDisagree = onDisagree;
	  if (animator != null)
	  {
		  animator.Show();
	  }
	  else
	  {
		  gameObject.SetActive(true);
	  }
	}

	public void Autorization()
	{
		Hide(onAgree);
	}

	public void Continue()
	{
		Hide(onDisagree);
	}

	private void Hide(Action onHide)
	{
		if (animator != null)
		{
			// With an animator, the callback goes to its OnHide instead of being called here.
			animator.OnHide = onHide;
			animator.Hide();
		}
		else
		{
			gameObject.SetActive(false);
      if (onHide != null)
      {
        onHide();
      }
		}
    
	}
}
