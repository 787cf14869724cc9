/*
 * Keeps one reload end time for each weapon place. Shot is ignored while ShotDelay is positive;
 * otherwise it sets the end to now plus the weapon's ReloadSpeed and counts a shot. Awake maps the
 * slots by their weapon's place, so WeaponList must be initialized first, and a later slot with
 * the same place replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Оружие танка по местам: выстрел запускает перезарядку оружия
public class WeaponController : MonoBehaviour
{
    [Serializable]
    public class WeaponSlot
    {
        public Weapon.WeaponType Type;
        public WeaponObject WeaponObject;

        public Weapon Weapon { get { return WeaponList.Items[Type]; } }
    }

    public WeaponSlot[] Weapons;

    public Dictionary<Weapon.WeaponPlace, WeaponSlot> CurrentWeapons { get; private set; }
    public bool SniperState { get; set; }

    private Dictionary<Weapon.WeaponPlace, float> _reloadEnd = new Dictionary<Weapon.WeaponPlace, float>();

    void Awake()
    {
        CurrentWeapons = new Dictionary<Weapon.WeaponPlace, WeaponSlot>();
        foreach (var slot in Weapons)
            CurrentWeapons[slot.Weapon.Place] = slot;
    }

    //Секунды до конца перезарядки, 0 - можно стрелять
    public float ShotDelay(Weapon.WeaponPlace place)
    {
        float end;
        // For example, a reload ending at 12.5 with the time at 11 gives 1.5, and a place never
        // fired gives 0.
        return _reloadEnd.TryGetValue(place, out end) && end > Time.time ? end - Time.time : 0f;
    }

    public void ShotMachinegun()
    {
        Shot(Weapon.WeaponPlace.Machinegun);
    }

    public void ShotSpecial()
    {
        Shot(Weapon.WeaponPlace.SpecialGun);
    }

    public void SpecialAction()
    {
        Shot(Weapon.WeaponPlace.Action);
    }

    private void Shot(Weapon.WeaponPlace place)
    {
        if (ShotDelay(place) > 0)
            return;
        // Throws when no slot serves this place.
        _reloadEnd[place] = Time.time + CurrentWeapons[place].Weapon.ReloadSpeed;
        PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.BulletShot);
    }
}
