/*
 * Window that animates a hand dragging a card between two screen positions and then hides itself.
 * Show restarts a DOTween sequence. The hand moves to the start in 1 second and the card appears
 * after 0.5 seconds. Hand and card then move together to the end over 2 seconds, and Hide runs 0.5
 * seconds later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialHandMessage : Window
{
    public GameObject Hand;
    public GameObject Card;
    
    private Sequence _showSequence;

    public void Show(Vector3 from, Vector3 to)
    {
        // The hand starts a tenth of the way toward the target and first moves back to the start
        // point.
        Hand.transform.position = from + (to - from) / 10;
        Hand.gameObject.SetActive(true);
        Card.gameObject.SetActive(false);
        Card.transform.position = from;

        base.Show();

        // Kills any earlier sequence so two sequences never move the same transforms.
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }

        _showSequence = DOTween.Sequence();
        _showSequence.Append(Hand.transform.DOMove(from, 1f));
        _showSequence.Append(DOVirtual.DelayedCall(0.5f,() =>
        {
            Card.SetActive(true);
        }));
        _showSequence.Append(Hand.transform.DOMove(to, 2f));
        _showSequence.Join(Card.transform.DOMove(to, 2f));
        _showSequence.Append(DOVirtual.DelayedCall(0.5f, Hide));
        _showSequence.Play();
    }

    public override void Hide()
    {
        // Stops a running sequence so a manual hide is not followed by objects still moving.
        if (_showSequence != null)
        {
            _showSequence.Kill();
        }

        base.Hide();
    }
}
