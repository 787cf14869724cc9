/*
 * Tutorial element that highlights one of three controls with a title and a light animation, then
 * flies that control to a target. Show stores the chosen type and target and activates only the
 * matching child. PlayAnimation depends on that stored state. It tweens the child to the target's
 * position over 1.5 seconds, then activates the target and hides itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialControlElement : ElementAnimator
{
    public enum ElementType
    {
        MoveControl,
        FireButton,
        SniperButton
    }

    public Text Title;
    public GameObject MoveControl;
    public GameObject FireButton;
    public GameObject SniperButton;

    public Animation LightAnimation;

    private Tween _showTween;

    private ElementType elementType;
    private Transform moveTo;


    public void Show(string message, ElementType moveType, Transform to)
    {
        // Kills the tween from an earlier PlayAnimation so it cannot complete later, activate the
        // old target and hide this element after the new Show.
        if (_showTween != null)
        {
            _showTween.Kill();
        }

        elementType = moveType;
        moveTo = to;

        Title.text = message;
        LightAnimation.gameObject.SetActive(true);

        switch (moveType)
        {
            case ElementType.MoveControl:
                MoveControl.SetActive(true);
                FireButton.SetActive(false);
                SniperButton.SetActive(false);
                break;
            case ElementType.FireButton:
                MoveControl.SetActive(false);
                FireButton.SetActive(true);
                SniperButton.SetActive(false);
                break;
            case ElementType.SniperButton:
                MoveControl.SetActive(false);
                FireButton.SetActive(false);
                SniperButton.SetActive(true);
                break;
            // An unknown type returns without showing, although the type and target have already
            // been stored.
            default:
                return;
        }

        Show();
    }

    public void PlayAnimation()
    {
        LightAnimation.gameObject.SetActive(false);
        GameObject moveElement;
        switch (elementType)
        {
            case ElementType.MoveControl:
                moveElement = MoveControl;
                break;
            case ElementType.FireButton:
                moveElement = FireButton;
                break;
            case ElementType.SniperButton:
                moveElement = SniperButton;
                break;
            default:
                return;
        }

        // The target position is read once, when the tween starts, so a target that moves during
        // the 1.5 seconds is not followed. The tween is created paused and then played. On
        // completion it reveals the real control at the target, then hides this element.
        _showTween = moveElement.GetComponent<RectTransform>().
            DOMove(moveTo.GetComponent<RectTransform>().position, 1.5f).OnComplete(() =>
            {
                moveTo.gameObject.SetActive(true);
                Hide();
            }).Pause();
        _showTween.Play();
    }
}
