using System;
using Dordevel.UI;
using UnityEngine.UI;

//Окно топлива: сколько его и через сколько будет следующее
public class FuelInfoWindow : AbstractPopup
{
    public Text FuelText;
    public Text TimeText;

    void Update()
    {
        FuelText.text = PlayerInfo.Get(PlayerInfo.Param.Fuel).ToString("F0") + "/12";
        TimeText.text = TimeSpan.FromSeconds(FuelController.SecondsToNextFuel()).ToString(@"mm\:ss");
    }
}
