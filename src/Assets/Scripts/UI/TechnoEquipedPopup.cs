/*
 * Popup shown after a technology level is installed; it shows the affected tank stat before and
 * after the upgrade. The first Show works out both values from the tank's technology levels, then
 * calls the second Show, which fills the texts and stars. The second Show then starts a two-second
 * count from the old number to the new one once the popup has finished appearing. Init runs lazily
 * on each Show and configures the BasePopup animator only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechnoEquipedPopup : MonoBehaviour
{
	public Image TankPartIcon;
	public Animation UpArrow;
	public Text StatName, StatValue, StatDelta;
	public Animation StatDeltaAnimation;
	public TechnoInfoStars Stars;

    private BasePopup animator;
    private bool initialized;

    public void Init()
    {
        // Only the first call sets up the animator and hides it instantly; later calls return at
        // once.
        if (initialized)
            return;
        animator = GetComponent<BasePopup>();
        animator.Init(false);
        animator.InstantHide();
        initialized = true;
    }

    public void Show(Technology tech, int level)
    {
		// Built from the current levels, which already include the installed upgrade.
		TankParamsManager modifyTankParamsManager = new TankParamsManager(StaticData.PlayerParams.TankID, StaticData.Technologies[StaticData.PlayerParams.TankID]);
        // Copy of the current levels with this technology one step lower, giving the "before"
        // value. tech.ID is used as the index into the level array.
        int[] originTankTechnologies = new int[StaticData.Technologies[StaticData.PlayerParams.TankID].Length];
        for (int i = 0; i < originTankTechnologies.Length; i++)
        {
            originTankTechnologies[i] = StaticData.Technologies[StaticData.PlayerParams.TankID][i];
            if (i == tech.ID)
                originTankTechnologies[i]--;
        }
        TankParamsManager originTankParamsManager = new TankParamsManager(StaticData.PlayerParams.TankID, originTankTechnologies);

        // Health is kept if the technology type matches none of the cases.
        TankStat.StatType statType = TankStat.StatType.Health;

        switch (tech.TechnoType)
        {
            case Technology.Type.Armor:
                statType = TankStat.StatType.Health;
                break;
            case Technology.Type.Engine:
                statType = TankStat.StatType.Speed;
                break;
            case Technology.Type.Gun:
                statType = TankStat.StatType.Damage;
                break;
            case Technology.Type.Tower:
                statType = TankStat.StatType.ShootSpeed;
                break;
            case Technology.Type.Track:
                statType = TankStat.StatType.Mobility;
                break;
        }

        TankStatWithIcon statWithIcon = TankParamsList.GetTankStat(statType);

        // ShootSpeed is shown as 1 minus the value over the reference, so a lower raw value gives
        // a larger bar; other stats are just value over reference.
        if (statType == TankStat.StatType.ShootSpeed)
        {
            Show(tech, level, Localizator.s(statWithIcon.Type.ToString()), 1f - originTankParamsManager.GetValue(statType) / statWithIcon.Value, 1f - modifyTankParamsManager.GetValue(statType) / statWithIcon.Value, statWithIcon.Icon);
        }
        else
        {
            Show(tech, level, Localizator.s(statWithIcon.Type.ToString()), originTankParamsManager.GetValue(statType) / statWithIcon.Value, modifyTankParamsManager.GetValue(statType) / statWithIcon.Value, statWithIcon.Icon);
        }
    }

    public void Show(Technology tech, int level, string statName, float value, float newValue, Sprite statIcon)
	{
        Init();

        TankPartIcon.sprite = statIcon;
		UpArrow.gameObject.SetActive(false);
		StatName.text = statName;
        SetValues(value, newValue);
        // The delta uses the same ×1000 scale as StatValue; for example 0.50 to 0.55 shows "+50".
        StatDelta.text = "+" + ((newValue - value) * 1000).ToString("F0");
		Color c = StatDelta.color;
		c.a = 1f;
		StatDelta.color = c;
		StatDelta.gameObject.SetActive(true);

		// The upper stars are filled for the levels before this one, then index level-1 (the new
		// level) is highlighted white.
		Stars.ResetAdditionStar();
		Stars.Show(level - 1, tech.TankClass [TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class].Levels.Length, TankParamsList.GetTank(StaticData.PlayerParams.TankID).Class);
		Stars.ShowStar(level - 1, Color.white, false);

		// With an animator, the count-up waits until the show animation reports it is done;
		// without one, the object is activated and the count-up starts at once.
		if (animator != null)
        {
			animator.OnShow = () => {
				StartAnimation(value, newValue);
			};
			animator.Show();
		} else {
            gameObject.SetActive(true);
            StartAnimation(value, newValue);
        }
	}

	private void StartAnimation(float value, float newValue)
    {
		UpArrow.gameObject.SetActive (true);
		UpArrow.Play ();
		// Over two seconds the per-tick callback gives value when time is 2 and newValue when time
		// is 0. The completion callback then sets newValue exactly.
		Timer.StartTimer (2f, () => {
			SetValues(newValue, newValue);
		}, true, (time) => {
			SetValues(value + (newValue - value) * (1f - time / 2f), newValue);
		});
		StatDeltaAnimation.Play ();
	}

	private void SetValues(float value, float newValue)
	{
		// Both branches print the first argument ×1000 with no decimals.
		if (value < newValue)
			StatValue.text = (value * 1000).ToString ("F0");
		else
			StatValue.text = (value * 1000).ToString("F0");
	}

	public void Hide()
	{
		if (animator != null)
			animator.Hide(null);
		else
			gameObject.SetActive(false);
	}
}
