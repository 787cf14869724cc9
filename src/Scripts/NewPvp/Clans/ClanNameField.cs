/*
 * Shows a clan's name and score, or an empty name and a score of 0 when given no clan; Show
 * refreshes both texts before activating the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanNameField : MonoBehaviour
{
    [SerializeField] private Text name;
    [SerializeField] private Text score;

    public void Refresh(ClanWindow.ClanSnapshot clanSnapshot)
    {
        if (clanSnapshot == null)
        {
            name.text = string.Empty;
            score.text = "0";
            return;
        }
        
        name.text = clanSnapshot.Name;
        score.text = clanSnapshot.Score.ToString();
    }
    
    public void Show(ClanWindow.ClanSnapshot clanSnapshot)
    {
        Refresh(clanSnapshot);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
