/*
 * Puts the tutorial's UI pieces into a hidden starting state: the three messages are initialised
 * and hidden at once, the line wave is deactivated, and the tank panel runs its one-time Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class HungarTutorialContainer : MonoBehaviour
{
    public TutorialMessage TutorialMessage;
    public TutorialMessage Hand;
    public TutorialMessage QuadWave;
    public GameObject LineWave;
    public TutorialGetTank TutorialGetTank;

    public void Init()
    {
        TutorialMessage.Init(false);
        TutorialMessage.InstantHide();

        Hand.Init(false);
        Hand.InstantHide();

        QuadWave.Init(false);
        QuadWave.InstantHide();

        LineWave.SetActive(false);

        TutorialGetTank.Init();
    }
}
