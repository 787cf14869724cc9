/*
 * One row in the technology upgrade window for a single technology type of the player's current
 * tank. Show puts the row into exactly one state, checked in this order: delivered and waiting to
 * be equipped, max level, requirement not met, delivery in progress, or buyable. Each state sets
 * the buttons, value texts, stars and highlight flags. Buy starts a timed delivery, ArriveNow
 * finishes it early for premium currency, and Equip installs a delivered level. Each of these
 * saves StaticData and asks the shared window to refresh its rows. Expand animates the row open or
 * closed with DOTween, and OnExpandEnd applies the flags that Show prepared.
 */
using UnityEngine;
using System;
using System.Text;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Dordevel;

public class TechnoInfo : MonoBehaviour
{
    public Technology.Type TechnologyType { get { return technology.TechnoType; } }
    public bool IsActive { get { return isActive; } }

    /// <summary>
    /// Premium price per remaining delivery second; see the delivery price in Show.
    /// </summary>
    private const float         arriveNowKoef = 0.0011574074f;
    /// <summary>
    /// Static, so every row uses the window passed to the most recent Show.
    /// </summary>
    private static TechnoWindow technoWindow;

    [SerializeField]
    private Text name;
    [SerializeField]
    private Text deliveryTimer;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private GameObject deliveryButton;
    [SerializeField]
    private GameObject buyButton;
    [SerializeField]
    private GameObject equipButton;
    [SerializeField]
    private GameObject lockButton;
    [SerializeField]
    private Text deliveryPrice;
    [SerializeField]
    private Text buyPrice;
    [SerializeField]
    private GameObject lockIcon;
    [SerializeField]
    private Text lockText;
    [SerializeField]
    private GameObject timer;
    [SerializeField]
    private GameObject notification;
    [SerializeField]
    private GameObject expandArrow;
    [SerializeField]
    private GameObject notificationDelivered;
    [SerializeField]
    private GameObject bonusArrow;
    [SerializeField]
    private Text paramValue;
    [SerializeField]
    private Text bonusValue;
    [SerializeField]
    private TechnoInfoStars stars;
    [SerializeField]
    private GameObject buttons;
    [SerializeField]
    private Color activeColor;
    [SerializeField]
    private AnimationWithDelay light;

    private Technology  technology;
    private int         level;
    private int         maxLevel;
    private int         tankClass;
    private TankStatWithIcon  techologyStat;
    private bool        expanded;
    private Sequence    expandSequence;

    private RectTransform myTransform;
    private Vector2 baseSize;
    private bool isActive;

    private Color baseColor;
    private Image myImage;

    /// <summary>
    /// Set by Show and applied later by Expand and OnExpandEnd, so a collapsed row can show or hide
    /// its bonus arrow, expand arrow, light and green star later.
    /// </summary>
    private bool bonusValueAvaible;
    private bool expandArrowActive;
    private bool lightActive;
    private bool greenStar;
    private Color valueBaseColor;

    public void Show(Technology technology, int tankClass, TechnoWindow technoWindow)
    {
        this.technology = technology;
        this.tankClass = tankClass;

        isActive = true;
        gameObject.SetActive(true);
        TechnoInfo.technoWindow = technoWindow;

        // The stored level is clamped to 0..maxLevel, so a level equal to maxLevel reaches the
        // max-level branch.
        maxLevel = technology.TankClass[tankClass].Levels.Length;
        level = StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID];
        if (level < 0)
            level = 0;

        if (level > maxLevel)
            level = maxLevel;

        stars.Show(level, maxLevel, tankClass);

        // The size and color are captured once, on the first Show, so that collapsing can return
        // to them.
        if (myTransform == null)
        {
            myTransform = GetComponent<RectTransform>();
            baseSize = myTransform.sizeDelta;
        }

        if (myImage == null)
        {
            myImage = GetComponent<Image>();
            baseColor = myImage.color;
        }

        // The row's stat is always the first stat of the first level of this technology for this
        // tank class.
        techologyStat = TankParamsList.GetTankStat(technology.TankClass[tankClass].Levels[0].TankStats[0].Type);
        name.text = Localizator.s(techologyStat.Type.ToString());
        icon.sprite = techologyStat.Icon;

        lightActive = false;
        greenStar = false;
        notification.SetActive(false);
        // Entries pair a technology ID (Key) with a tank ID (Value). A match means this level has
        // arrived and only needs Equip, so the next level's value is shown as current.
        for (int i = 0; i < StaticData.TechnologiesDelivered.Count; i++)
        {
            if (StaticData.TechnologiesDelivered[i].Key == technology.ID && StaticData.TechnologiesDelivered[i].Value == StaticData.PlayerParams.TankID)
            {
                deliveryTimer.gameObject.SetActive(false);
                deliveryButton.SetActive(false);
                buyButton.SetActive(false);
                equipButton.gameObject.SetActive(true);
                lockButton.SetActive(false);
                notificationDelivered.SetActive(true);
                expandArrowActive = true;
                timer.SetActive(false);
                ShowValue(false, nextAsCurrent: true, wave: true);
                stars.ShowStar(level, Color.white);
                lightActive = true;
                return;
            }
        }

        // At max level only the lock button with "MaxLevel" stays visible and no bonus preview is
        // shown.
        if (level >= technology.TankClass[tankClass].Levels.Length)
        {
            lockButton.SetActive(true);
            lockText.text = Localizator.s("MaxLevel").ToUpper();
            lockIcon.SetActive(true);
            deliveryTimer.gameObject.SetActive(false);
            deliveryButton.SetActive(false);
            buyButton.SetActive(false);
            equipButton.SetActive(false);
            notificationDelivered.SetActive(false);
            expandArrowActive = false;
            bonusValueAvaible = false;
            if (expanded)
                bonusArrow.SetActive(bonusValueAvaible);
            timer.SetActive(false);
            ShowValue(false, false);
            // HideStar also clears the stars' tracked highlight, so the following Show no longer
            // skips that index and redraws it as filled.
            stars.HideStar(technology.TankClass[tankClass].Levels.Length - 1);
            stars.Show(level, maxLevel, tankClass);
            return;
        }

        // The requirement text goes on the lock button, but the next-level bonus is still
        // previewed and the star for that level is marked green.
        if (!technology.TankClass[tankClass].Levels[level].Requirement.Avaible)
        {
            deliveryTimer.gameObject.SetActive(false);
            deliveryButton.SetActive(false);
            buyButton.SetActive(false);
            lockText.text = technology.TankClass[tankClass].Levels[level].Requirement.ToString();
            lockButton.SetActive(true);
            lockIcon.SetActive(true);
            equipButton.SetActive(false);
            notificationDelivered.SetActive(false);
            expandArrowActive = false;
            bonusValueAvaible = true;
            if (expanded)
                bonusArrow.SetActive(bonusValueAvaible);
            timer.SetActive(false);

            ShowValue(true);
            greenStar = true;

            if (expanded)
                stars.ShowStar(level, Color.green);
            return;
        }

        // The delivery record holds the technology ID (Key), start ticks (Value) and tank ID
        // (SecondValue), as written by Buy.
        if (StaticData.TechnologyDelivery != null && StaticData.TechnologyDelivery.Key == technology.ID && StaticData.TechnologyDelivery.SecondValue == StaticData.PlayerParams.TankID)
        {
            TimeSpan timeSpan = new TimeSpan(SynchronizedTime.Time.Ticks - StaticData.TechnologyDelivery.Value);
            int time = technology.TankClass[tankClass].Levels[level].DeliverySeconds - (int)timeSpan.TotalSeconds;
            StringBuilder sb = new StringBuilder();
            // The remaining seconds are formatted as hh:mm:ss; for example, 3725 gives "01:02:05".
            sb.Append((time / 3600).ToString("00"));
            sb.Append(":");
            time %= 3600;
            sb.Append((time / 60).ToString("00"));
            sb.Append(":");
            time %= 60;
            sb.Append((time).ToString("00"));
            deliveryTimer.text = sb.ToString();
            deliveryButton.SetActive(true);
            deliveryTimer.gameObject.SetActive(true);
            buyButton.SetActive(false);
            // Same formula as ArriveNow: for example, 3600 seconds left gives 3600 × 0.0011574074
            // + 1 ≈ 5.17, which is cut to 5.
            deliveryPrice.text = ((int)((technology.TankClass[tankClass].Levels[level].DeliverySeconds - (int)timeSpan.TotalSeconds) * arriveNowKoef + 1)).ToString();
            equipButton.SetActive(false);
            lockButton.SetActive(false);
            notificationDelivered.SetActive(false);
            expandArrowActive = true;
            bonusValueAvaible = false;
            if (expanded)
                bonusArrow.SetActive(bonusValueAvaible);
            timer.SetActive(true);
            ShowValue(false, nextAsCurrent: true, wave: true);
            stars.ShowStar(level, Color.white, true);
            lightActive = true;
            return;
        }

        // Buyable state: the price is shown and the next-level bonus is previewed.
        deliveryTimer.gameObject.SetActive(false);
        deliveryButton.SetActive(false);
        buyPrice.text = technology.TankClass[tankClass].Levels[level].Price.ToString();
        equipButton.SetActive(false);
        buyButton.SetActive(true);
        lockButton.SetActive(false);
        notificationDelivered.SetActive(false);
        expandArrowActive = true;
        bonusValueAvaible = true;
        if (expanded)
            bonusArrow.SetActive(bonusValueAvaible);
        timer.SetActive(false);
        ShowValue(true);

        // The row is highlighted only for a level the window has not marked as shown yet, while no
        // delivery is running and the player can pay.
        if (TechnoWindow.GetShowedTechnology(TechnologyType) < level && 
            StaticData.TechnologyDelivery == null && 
            PlayerInfo.Check(PlayerInfo.Param.Money, technology.TankClass[tankClass].Levels[level].Price))
        {
            bool deliveryActive = false;
            for (int i = 0; i < StaticData.TechnologiesDelivered.Count; i++)
            {
                if (StaticData.TechnologiesDelivered[i].Value == StaticData.PlayerParams.TankID)
                {
                    deliveryActive = true;
                    break;
                }
            }

            // It is also skipped when this tank has any delivered technology waiting to be
            // equipped. An expanded row records the level as shown instead of lighting up.
            if (!deliveryActive)
            {
                if (expanded)
                    TechnoWindow.SetShowedTechnology(TechnologyType, level);
                else
                {
                    lightActive = true;
                    notification.SetActive(true);
                }
            }
        }

        greenStar = true;
        if (expanded)
            stars.ShowStar(level, Color.green);
    }

    /// <summary>
    /// nextLevel previews the next level in bonusValue; nextAsCurrent instead puts the next level
    /// in paramValue, and wave starts its animation.
    /// </summary>
    private void ShowValue(bool nextLevel, bool nextAsCurrent = false, bool wave = false)
    {
        // The text color is captured on first use, because later calls may leave it changed.
        if (valueBaseColor == default(Color))
            valueBaseColor = paramValue.color;
        if (!nextAsCurrent)
        {
            TankParamsManager tankParams = new TankParamsManager(StaticData.PlayerParams.TankID, StaticData.Technologies[StaticData.PlayerParams.TankID]);
            paramValue.text = GetValue(tankParams).ToString("F0");
            paramValue.GetComponent<Animation>().enabled = false;
            paramValue.color = valueBaseColor;
        }
        if (nextLevel || nextAsCurrent)
        {
            // Copy of the tank's levels with this technology raised by one, giving the value after
            // the upgrade.
            int[] technologyLevels = new int[StaticData.Technologies[StaticData.PlayerParams.TankID].Length];
            for (int i = 0; i < technologyLevels.Length; i++)
            {
                if (i == technology.ID)
                    technologyLevels[i] = StaticData.Technologies[StaticData.PlayerParams.TankID][i] + 1;
                else
                    technologyLevels[i] = StaticData.Technologies[StaticData.PlayerParams.TankID][i];
            }

            TankParamsManager nextTankParams = new TankParamsManager(StaticData.PlayerParams.TankID, technologyLevels);
            if (nextAsCurrent)
            {
                paramValue.text = GetValue(nextTankParams).ToString("F0");
                if (wave)
                    paramValue.GetComponent<Animation>().enabled = true;
                bonusArrow.SetActive(false);
            }
            else
            {
                bonusValue.text = GetValue(nextTankParams).ToString("F0");
                // The bonus arrow shows only while the row is expanded; Expand shows it later from
                // bonusValueAvaible.
                bonusArrow.SetActive(expanded);
            }
        }
        else
        {
            bonusArrow.SetActive(false);
        }
    }

    /// <summary>
    /// Same scaling as the equipped popup: value over the reference (inverted for ShootSpeed),
    /// ×1000.
    /// </summary>
    private float GetValue(TankParamsManager paramsManager)
    {
        TankStat.StatType statType = technology.TankClass[tankClass].Levels[0].TankStats[0].Type;
        TankStatWithIcon statWithIcon = TankParamsList.GetTankStat(statType);
        float value = 0f;
        if (statType == TankStat.StatType.ShootSpeed)
        {
            value = 1f - paramsManager.GetValue(statType) / statWithIcon.Value;
        }
        else
        {
            value = paramsManager.GetValue(statType) / statWithIcon.Value;
        }

        return value * 1000;
    }

    /// <summary>
    /// An expanded row collapses itself; a collapsed one leaves the choice to the window's Refresh
    /// for this type.
    /// </summary>
    public void ExpandClick()
    {
        if (expanded)
            Expand();
        else
            technoWindow.Refresh(TechnologyType);
    }

    public void Expand()
    {
        // A running tween is killed without completing, so its OnExpandEnd does not fire with
        // outdated state.
        if (expandSequence != null)
        {
            expandSequence.Kill(false);
        }

        expandSequence = DOTween.Sequence();
        if (expanded)
        {
            expandSequence.Append(myTransform.DOSizeDelta(baseSize, 0.5f).OnComplete(OnExpandEnd));
            expandSequence.Join(myImage.DOColor(baseColor, 0.5f));

            buttons.SetActive(false);
            if (greenStar)
                stars.HideStar(level);
        }
        else
        {
            // Opening marks this level as seen and turns the light off; the notification is hidden
            // below.
            TechnoWindow.SetShowedTechnology(TechnologyType, level);

            light.Active = false;

            // Opening grows the height by 70 over 0.5 s while tinting to activeColor; closing
            // returns to the stored size and color.
            expandSequence.Append(myTransform.DOSizeDelta(baseSize + new Vector2(0, 70), 0.5f).OnComplete(OnExpandEnd));
            expandSequence.Join(myImage.DOColor(activeColor, 0.5f));
            if (greenStar)
                stars.ShowStar(level, Color.green);
            
            bonusArrow.SetActive(bonusValueAvaible);

            notification.SetActive(false);
        }

        // The state flips only after the tweens are queued, so OnExpandEnd sees the new state when
        // it fires.
        expanded = !expanded;
    }

    /// <summary>
    /// Pre-sets the opposite state so the toggle ends at state; the animation replays even if the
    /// row is already in that state.
    /// </summary>
    public void Expand(bool state)
    {
        expanded = !state;
        Expand();
    }

    /// <summary>
    /// Buttons appear only after opening has finished; collapsing restores the light and expand
    /// arrow that Show prepared.
    /// </summary>
    private void OnExpandEnd()
    {
        if (expanded)
        {
            buttons.SetActive(true);
            expandArrow.SetActive(false);
            notification.SetActive(false);
        }
        else
        {
            light.Active = lightActive;
            expandArrow.SetActive(expandArrowActive);
            bonusArrow.SetActive(false);
        }
    }

    public void Buy()
    {
        // Only one delivery can run at a time, across all technologies and tanks.
        if (StaticData.TechnologyDelivery != null)
        {
            PopupWindow.Show(Localizator.s("TechnoDelivery"), Localizator.s("TechnoDelivery_message"), 1);
            return;
        }

        if (PlayerInfo.Check(PlayerInfo.Param.Money, technology.TankClass[tankClass].Levels[level].Price))
        {
            PlayerInfo.Add(PlayerInfo.Param.Money, -technology.TankClass[tankClass].Levels[level].Price);
            // Buying does not raise the level; it only records when the delivery started, and the
            // level is raised later by ArriveNow or Equip.
            StaticData.TechnologyDelivery = new ValueTriple<int, long, int>(technology.ID, SynchronizedTime.Time.Ticks, StaticData.PlayerParams.TankID);
            StaticData.Save();

            Dordevel.SoundManager.Play("UpgradeBuy");
			Amplitude.Instance.logEvent("tech_buy",
				new Dictionary<string, object>() {
					{"type", technology.TechnoType.ToString()},
					{"tech_level", level},
					{"battle_count", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart)},
					{"level", StaticData.PlayerParams.Level},
					{"tank_name", TankParamsList.Instant.TankParams[StaticData.PlayerParams.TankID].Name}
				});

            technoWindow.RefreshListElements();
        }
        else
            PopupWindow.Show(Localizator.s("no_money"), Localizator.s("no_money_message"), 1);
    }

    public void ArriveNow()
    {
        if (StaticData.TechnologyDelivery != null && StaticData.TechnologyDelivery.Key == technology.ID)
        {
            TimeSpan timeSpan = new TimeSpan(SynchronizedTime.Time.Ticks - StaticData.TechnologyDelivery.Value);
            // The price falls as time passes: remaining seconds × arriveNowKoef + 1, cut to an
            // integer.
            int price = (int)((technology.TankClass[tankClass].Levels[level].DeliverySeconds - (int)timeSpan.TotalSeconds) * arriveNowKoef + 1);

            if (PlayerInfo.Check(PlayerInfo.Param.PremiumMoney, price))
            {
                PlayerInfo.Add(PlayerInfo.Param.PremiumMoney, -price);
                // Paying raises the level at once and clears the delivery, so no delivered entry
                // is needed.
                StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]++;
                StaticData.TechnologyDelivery = null;
                StaticData.Save();

                Dordevel.SoundManager.Play("UpgradeDelivered");
                Amplitude.Instance.logEvent("tech_install_crystall",
                    new Dictionary<string, object>() {
					    {"type", technology.TechnoType.ToString()},
                        {"tech_level", StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]},
                        {"battle_count", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart)},
                        {"level", StaticData.PlayerParams.Level},
					    {"tank_name", TankParamsList.Instant.TankParams[StaticData.PlayerParams.TankID].Name}
                    });

                technoWindow.RefreshListElements();
                technoWindow.EquipedPopup.Show(technology, StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]);
            }
            else
                PopupWindow.Show(Localizator.s("no_gold"), Localizator.s("no_gold_message"), 1);
        }
    }

    public void Equip()
    {
        for (int i = 0; i < StaticData.TechnologiesDelivered.Count; i++)
        {
            if (StaticData.TechnologiesDelivered[i].Key == technology.ID && StaticData.TechnologiesDelivered[i].Value == StaticData.PlayerParams.TankID)
            {
                // Only the first matching delivered entry is used and removed, then the method
                // returns.
                StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]++;
                StaticData.TechnologiesDelivered.RemoveAt(i);
                StaticData.Save();
                Dordevel.SoundManager.Play("UpgradeDelivered");
				Amplitude.Instance.logEvent("tech_install_time",
					new Dictionary<string, object>() {
						{"type", technology.TechnoType.ToString()},
						{"tech_level", StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]},
						{"battle_count", PlayerStatsCounter.GetStat(PlayerStatsCounter.StatType.DeathMatchStart)},
						{"level", StaticData.PlayerParams.Level},
						{"tank_name", TankParamsList.Instant.TankParams[StaticData.PlayerParams.TankID].Name}
					});
                technoWindow.RefreshListElements();
                technoWindow.EquipedPopup.Show(technology, StaticData.Technologies[StaticData.PlayerParams.TankID][technology.ID]);
                AchivmentsManager.UpgradesChanged();
                return;
            }
        }
    }

    /// <summary>
    /// isActive is cleared here and set again by the next Show.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        isActive = false;
    }
}
