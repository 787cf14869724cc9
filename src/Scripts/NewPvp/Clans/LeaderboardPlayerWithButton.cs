/*
 * Fills one leaderboard row with place, name and score, and tints its background when the row has
 * an Image. The action button is shown only when a click callback is given, and Click passes the
 * row's player snapshot to that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerWithButton : MonoBehaviour
{
    [SerializeField] private Text place;
    [SerializeField] private Text name;
    [SerializeField] private Text score;
    [SerializeField] private GameObject button;
    [SerializeField] private Text buttonText;

    private Action<DataBaseManager.PlayerSnapshot> onClick;

    private DataBaseManager.PlayerSnapshot player;

    public void Show(int place, int score, DataBaseManager.PlayerSnapshot player, Color fieldColor, Transform playerBorder, Action<DataBaseManager.PlayerSnapshot> onClick, string buttonText)
    {
        this.player = player;
        this.onClick = onClick;

        Image img = GetComponent<Image>();

        if (img != null)
        {
            img.color = fieldColor;
        }

        if (playerBorder != null)
        {
            // Moves the supplied border object under this row and centres it, so showing the same
            // border on another row moves it there.
            playerBorder.parent = this.transform;
            playerBorder.localPosition = Vector3.zero;
            playerBorder.gameObject.SetActive(true);
        }

        this.place.text = place.ToString();
        this.name.text = player.PlayerParams.Name;
        this.score.text = score.ToString();
        this.buttonText.text = buttonText;
        button.SetActive(onClick != null);
        gameObject.SetActive(true);
    }

    public void Click()
    {
        // Does nothing when the row was shown without a callback.
        onClick?.Invoke(player);
    }
}
