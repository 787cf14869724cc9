/*
 * One row in a technology list. Show binds the name, icon and level badge, then activates the row.
 * Click plays a sound and asks the shared static TechnoWindow to expand this technology, so that
 * field must be set before any click. RefreshWarning turns on the warning marker when
 * StaticData.TechnologiesDelivered holds this technology's ID for the player's current tank.
 */
using Dordevel;
using UnityEngine;
using UnityEngine.UI;

public class TechnoListElement : MonoBehaviour
{
    public static TechnoWindow TechnoWindow;
    public bool Interactable = true;

    public Text Name;
    public Image Icon;
    public GameObject Warning;
    public Image LevelIcon;

    private Technology technology;


    public Technology Technology => technology;

    public void Show(Technology technology, int level, bool interactable = true)
    {
        this.technology = technology;
        // Shifts the level to a zero-based icon index: level 0 hides the badge, level 1 uses icon
        // 0, and any level past the icon count reuses the last icon. For example, with 5 icons,
        // level 7 shows icon 4.
        level--;
        Name.text = Localizator.s(technology.Name);
        Icon.sprite = technology.BigIcon;

        if (level < 0)
        {
            LevelIcon.gameObject.SetActive(false);
        }
        else
        {
            LevelIcon.gameObject.SetActive(true);
            LevelIcon.sprite = TechnologiesList.Instance.LevelIcons[level >= TechnologiesList.Instance.LevelIcons.Length
                ? TechnologiesList.Instance.LevelIcons.Length - 1
                : level];
        }
        Interactable = interactable;
        RefreshWarning();
        gameObject.SetActive(true);
    }

    public void Click()
    {
        // Non-interactable rows ignore clicks entirely and play no sound.
        if (!Interactable)
            return;
        SoundManager.PlayClick();

        TechnoWindow.Refresh(technology.TechnoType);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void RefreshWarning()
    {
        bool activeWarning = false;
        if (technology != null)
        {
            for (int i = 0; i < StaticData.TechnologiesDelivered.Count; i++)
            {
                if (StaticData.TechnologiesDelivered[i].Key == this.technology.ID &&
                    StaticData.TechnologiesDelivered[i].Value == StaticData.PlayerParams.TankID)
                {
                    activeWarning = true;
                    break;
                }
            }
        }
        Warning.SetActive(activeWarning);
    }
}
