/*
 * Contract for animated elements: show and hide, instant variants, and hide callbacks.
 */
using System;

public interface IElementAnimator
{
    Action OnHide { get; set; }

    void Init(bool showNextAfterAnim = false);
    void Show();
    void Hide();
    void Hide(Action onHideCallback);
    void InstantShow();
    void InstantHide();
}
