/*
 * Button that opens one of two social group pages. Awake picks the page, and the matching icon, by
 * whether the system language or the game's localisation language is Russian. ShowVKGroup logs a
 * "social_open" analytics event with battle count, level, name, region and the chosen group, then
 * opens the page in the browser.
 */
using UnityEngine;
using UnityEngine.UI;

public class VKButton : MonoBehaviour
{
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Sprite vkIcon;
    [SerializeField]
    private Sprite fbIcon;

    private bool isRussian;

    private void Awake()
    {
        // Either language source being Russian is enough.
        isRussian = Application.systemLanguage == SystemLanguage.Russian ||
                    Localizator.GetLanguage() == SystemLanguage.Russian;

        iconImage.sprite = isRussian ? vkIcon : fbIcon;
    }

    public void ShowVKGroup()
    {
        Amplitude amplitude = Amplitude.Instance;
        string eventName = "social_open";
        var properties = new System.Collections.Generic.Dictionary<string, object>();

        properties.Add("battle_count", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart));
        properties.Add("level", StaticData.PlayerParams.Level);
        properties.Add("name", StaticData.PlayerParams.Name);
        properties.Add("country", StaticData.PlayerParams.Region);
        properties.Add("group", isRussian ? "vk" : "fb");

        amplitude.logEvent(eventName, properties);

        Application.OpenURL(isRussian ? "https://vk.com/example_group" : "https://www.facebook.com/ExampleGroup");
    }
}
