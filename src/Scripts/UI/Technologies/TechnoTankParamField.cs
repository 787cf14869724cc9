/*
 * Fills a list of stat bars that preview how the player's tank would change if one technology
 * gained a level. Show builds parameters for the current technology levels and for a copy with
 * that technology raised by one. It passes each stat, divided by its reference value from
 * TankParamsList, to one TechnoTankParamElem and hides the unused rows. GetPrams separately
 * computes absolute values for a given level array and weapon type.
 */
using System;
using System.Collections.Generic;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.UI;

public class TechnoTankParamField : MonoBehaviour
{
    [SerializeField]
    private Transform ElemsParent = null;

    private TechnoTankParamElem[] elems = null;

    public void Show(Technology technology)
    {
        // Rows are collected on the first Show, or again if none were found before.
        if (elems == null || elems.Length == 0)
        {
            elems = ElemsParent.GetComponentsInChildren<TechnoTankParamElem>();
        }

        TankParamsManager prevTankParams =
            new TankParamsManager(StaticData.PlayerParams.TankID, StaticData.Technologies[StaticData.PlayerParams.TankID]);

        // The preview works on a new array, so the stored StaticData levels stay unchanged; only
        // the entry at technology.ID is one higher.
        int[] newTankTech = new int[StaticData.Technologies[StaticData.PlayerParams.TankID].Length];
        for (int i = 0; i < newTankTech.Length; i++)
        {
            if (i == technology.ID)
            {
                newTankTech[i] = StaticData.Technologies[StaticData.PlayerParams.TankID][i] + 1;
            }
            else
            {
                newTankTech[i] = StaticData.Technologies[StaticData.PlayerParams.TankID][i];
            }
        }

        TankParamsManager newTankParams = new TankParamsManager(StaticData.PlayerParams.TankID, newTankTech);

        int index = 0;
        // One row per stat type, in enum order 0..n-1; elems must hold at least that many rows.
        for (int i = 0; i < Enum.GetValues(typeof(TankStat.StatType)).Length; i++)
        {
            TankStat.StatType statType = (TankStat.StatType) i;
            TankStatWithIcon stat = TankParamsList.GetTankStat(statType);
            // ShootSpeed is inverted as 1 minus the ratio, so a lower value fills more of the bar;
            // for example, a ratio of 0.3 shows as 0.7.
            if (statType == TankStat.StatType.ShootSpeed)
            {
                elems[index].Show(statType.ToString(), 1 - prevTankParams.GetValue(statType) / stat.Value,
                                  1 - newTankParams.GetValue(statType) / stat.Value, stat.Icon);
            }
            else
            {
                elems[index].Show(statType.ToString(), prevTankParams.GetValue(statType) / stat.Value,
                                  newTankParams.GetValue(statType) / stat.Value, stat.Icon);
            }

            index++;
        }
        while (index < elems.Length)
        {
            elems[index++].Hide();
        }
    }

    /// <summary>
    /// Damage is the weapon's base damage times the damage bonus. ShootSpeed is the reciprocal of
    /// reload speed times its bonus; for example, reload 2 with bonus 0.8 gives 0.625. Health,
    /// speed and mobility come straight from the parameters manager built for the given levels.
    /// </summary>
    public static Dictionary<TankStat.StatType, float> GetPrams(int[] technologies, Weapon.WeaponType weaponType)
    {
        Dictionary<TankStat.StatType, float> list = new Dictionary<TankStat.StatType, float>();

        TankParams tank = TankParamsList.GetTank(StaticData.PlayerParams.TankID);
        TankParamsManager prevTankParams = new TankParamsManager(StaticData.PlayerParams.TankID, technologies);

        list.Add(TankStat.StatType.Damage, WeaponList.Items[weaponType].BaseDamage * prevTankParams.GetBonus(TankStat.StatType.Damage));
        list.Add(TankStat.StatType.ShootSpeed, 1f / (WeaponList.Items[weaponType].ReloadSpeed * prevTankParams.GetBonus(TankStat.StatType.ShootSpeed)));
        list.Add(TankStat.StatType.Health, prevTankParams.GetValue(TankStat.StatType.Health));
        list.Add(TankStat.StatType.Speed, prevTankParams.GetValue(TankStat.StatType.Speed));
        list.Add(TankStat.StatType.Mobility, prevTankParams.GetValue(TankStat.StatType.Mobility));

        return list;
    }
}
