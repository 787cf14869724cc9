/*
 * Tutorial text popup that sets a main line and an optional second line, then shows itself. When
 * given a positive delay, it hides itself through a Timer. Starting a new message or destroying
 * the object stops the previous timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMessage : ElementAnimator
{
    public Text MessageText;
    public Text SecondText;

    private Timer hideTimer;


    public void Show(string text, string secondText = "", float hideTimer = 0f)
    {
        if (this.hideTimer != null)
        {
            this.hideTimer.Stop();
        }

        // Falls back to the first Text found in the children, including inactive ones.
        if (MessageText == null)
        {
            MessageText = GetComponentInChildren<Text>(true);
        }

        if (MessageText != null)
        {
            MessageText.text = text;
        }
        
        if (SecondText != null)
        {
            SecondText.text = secondText;
        }

        Show();

        // A delay of zero or less keeps the message visible until something else hides it.
        if (hideTimer > 0)
        {
            this.hideTimer = new Timer(hideTimer, Hide, true);
        }
    }

    private void OnDestroy()
    {
        if (this.hideTimer != null)
        {
            this.hideTimer.Stop();
        }
    }
}
