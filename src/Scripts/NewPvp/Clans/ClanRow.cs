/*
 * One row of the clan list. Show fills in the place, name, member count out of 50 and experience,
 * tints the row and can take over the shared highlight border. Click passes the stored snapshot to
 * the callback that Show was given.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ClanRow : MonoBehaviour
{
    [SerializeField] private Text place;
    [SerializeField] private Text name;
    [SerializeField] private Text members;
    [SerializeField] private Text exp;

    private Action<ClanWindow.ClanSnapshot> onClick;

    private ClanWindow.ClanSnapshot clanSnapshot;

    public void Show(int place, int experience, ClanWindow.ClanSnapshot clanSnapshot, Color fieldColor, Transform playerBorder, Action<ClanWindow.ClanSnapshot> onClick)
    {
        this.clanSnapshot = clanSnapshot;
        this.onClick = onClick;
        
        Image img = GetComponent<Image>();
        
        if (img != null)
        {
            img.color = fieldColor;
        }

        if (playerBorder != null)
        {
            // Reparents the single border object that was passed in so it sits at this row's
            // origin; the same border moves from row to row instead of being copied.
            playerBorder.parent = this.transform;
            playerBorder.localPosition = Vector3.zero;
            playerBorder.gameObject.SetActive(true);
        }
        
        this.place.text = place.ToString();
        this.name.text = clanSnapshot.Name;
        this.members.text = clanSnapshot.Members + "/50";
        this.exp.text = experience.ToString();
        gameObject.SetActive(true);
    }

    public void SetPlace(int place)
    {
        this.place.text = place.ToString();
    }

    public void Click()
    {
        onClick?.Invoke(clanSnapshot);
    }
}
