/*
 * ShowStatic shows the window only while the saved RateUsAsked flag is unset, and sets the flag
 * first. Rate opens storeUrl and hides the window.
 */
using Dordevel;
using UnityEngine;

//Просьба оценить игру: показывается один раз
public class RateUsWindow : Window
{
    [SerializeField]
    private string storeUrl;

    public static void ShowStatic()
    {
        if (SavePrefs.GetInt("RateUsAsked", 0) == 1)
            return;
        SavePrefs.SetInt("RateUsAsked", 1);

        RateUsWindow window = FindObjectOfType<RateUsWindow>(true);
        window.Init(null);
        window.Show();
    }

    public void Rate()
    {
        Application.OpenURL(storeUrl);
        Hide();
    }
}
