/*
 * Base MonoBehaviour for a UI screen that hands showing and hiding to an IElementAnimator on the
 * same GameObject when one is present, and otherwise just switches the GameObject on or off. Init
 * has to run before use. It stores the scene name and passes ShowNextAfterAnimation to the
 * animator, which then decides whether a Hide callback waits for the hide animation. It also snaps
 * the screen hidden when HideScreenAtInit is set. Return re-shows either instantly or through
 * Show, and back presses go to ScreenController.GoBack unless a subclass overrides them.
 */
using Dordevel.UI;
using System;
using UnityEngine;

namespace Dordevel.UI
{
    public abstract class AbstractScreen : MonoBehaviour, IScreen
    {
        [Header("Ждать завершения анимации Hide перед показом нового окна")]
        public bool ShowNextAfterAnimation;
        [Header("При возврате на это окно по кнопке Back открывать его без анимации")]
        public bool InstantShowAtReturn;
        [Header("Сбрасывать окно в начальное состояние при init (например, alpha=0 при анимации Alpha)")]
        public bool HideScreenAtInit = true;

        private string _sceneName;
        private IElementAnimator _animator;

        /// <summary>
        /// Caches the animator after the first successful lookup; while none is found, each call
        /// searches again.
        /// </summary>
        private IElementAnimator GetAnimator()
        {
            if (_animator != null) return _animator;
            _animator = GetComponent<IElementAnimator>();
            return _animator;
        }

        public virtual void Init()
        {
            _sceneName = gameObject.scene.name;
            
            if (GetAnimator() != null)
            {
                GetAnimator().Init(ShowNextAfterAnimation);
            }

            // Runs after the animator's Init so that ElementAnimator captures the shown alpha,
            // scale and positions before InstantHide changes them.
            if (HideScreenAtInit)
            {
                InstantHide();
            }
        }

        public virtual void Show(object[] args = null)
        {
            // Unity's overloaded null check: a destroyed screen ignores the call.
            if (transform == null) return;
            
            if (GetAnimator() != null)
            {
                GetAnimator().Show();
            }
            else
            {
                InstantShow();
            }
        }

        public virtual void Return()
        {
            if (transform == null) return;
            
            if (InstantShowAtReturn)
            {
                InstantShow();
            }
            else
            {
                Show(null);
            }
        }
        
        public void Hide()
        {
            Hide(null);
        }

        public virtual void Hide(Action onHideCallback)
        {
            if (transform == null)
            {
                // The callback still fires for a destroyed screen, so whatever waits on the hide
                // can continue.
                if (onHideCallback != null)
                {
                    onHideCallback();
                }
                
                return;
            }

            if (GetAnimator() != null)
            {
                GetAnimator().Hide(onHideCallback);
            }
            else
            {
                InstantHide();
                
                // Without an animator the callback runs straight after deactivation, whatever
                // ShowNextAfterAnimation says.
                if (onHideCallback != null)
                {
                    onHideCallback();
                }
            }
        }

        public virtual void InstantShow()
        {
            if (transform == null) return;
            
            // Activates first because ElementAnimator.InstantShow sets the shown state but does
            // not activate the object.
            gameObject.SetActive(true);
            
            if (GetAnimator() != null)
            {
                GetAnimator().InstantShow();
            }
        }

        public virtual void InstantHide()
        {
            if (transform == null) return;
            
            if (GetAnimator() != null)
            {
                GetAnimator().InstantHide();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public string GetSceneName()
        {
            return _sceneName;
        }

        public virtual void OnBackPressed()
        {
            ScreenController.GoBack();
        }
        
        public virtual bool IsPopup()
        {
            return false;
        }
        
        public virtual bool IsPanel()
        {
            return false;
        }
    }
}
