/*
 * Show credits the reward for the player's current level, shows the level and reward, and stores
 * the callback. Close passes that callback to Hide.
 */
using System;
using UnityEngine.UI;

//Окно нового уровня: уровень и награда за него, по закрытию вызывает onHide
public class LevelUpWindow : BasePopup
{
    public Text LevelText;
    public Text RewardText;
    public Image RewardIcon;

    private Action onHide;

    public void Show(Action onHide)
    {
        this.onHide = onHide;
        int level = StaticData.PlayerParams.Level;
        LevelUpReward reward = LevelUpRewardsList.GetReward(level);
        // Crystals take priority when above zero: Crystals 5 with Money 300 credits 5
        // PremiumMoney, while Crystals 0 credits 300 Money.
        PlayerInfo.Param type = reward.Crystals > 0 ? PlayerInfo.Param.PremiumMoney : PlayerInfo.Param.Money;
        int value = reward.Crystals > 0 ? reward.Crystals : reward.Money;

        PlayerInfo.Add(type, value);
        if (reward.Fuel)
            FuelController.AddFuel(12);

        LevelText.text = level.ToString();
        RewardText.text = "+" + value;
        RewardIcon.sprite = PlayerInfo.ParamIcon[type];
        Show();
    }

    public void Close()
    {
        Hide(onHide);
    }
}
