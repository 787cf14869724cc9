/*
 * Serializable description of one weapon: its type, the slot it occupies, damage, explosion, speed
 * and reload figures, ammo rule, projectile kind, and the icons, effect and sounds used when it
 * fires. WeaponList keys its lookup by the Type field.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Weapon
{
    public enum WeaponType
    {
        Machingun,
        Maingun,
        ExplosiveMachingun,
        Shotgun,
        Rocket,
        AutotargetRocket,
        Bomb,
        EMS,
        AirStrike,
        Binoculars,
        Railgun,
        Mortar,
        Laser,
        GravitationGun,
        ForceField,
        RadarImpulse,
        None,
        Ram,
        Gauss
    }

    /// <summary>
    /// Slot kind returned by WeaponList.WeaponPlace.
    /// </summary>
    public enum WeaponPlace
    {
        Machinegun,
        SpecialGun,
        Action
    }

    public string Name;
    public string Description;
    public float BaseDamage;
    public float ExplosionRange;
    public float ExplosionForce;
    public float BaseSpeed;
    public bool EndlessAmmo;
    public Sprite CursorIcon;
    public BulletController.BulletsType BulletsType;
    public WeaponType Type;
    public float ReloadSpeed;
    public WeaponPlace Place;
    public Sprite ButtonIcon;
    public GameObject ShootEffect;
    public bool ShowButtonDelay;
    public SoundName[] ShootSounds;
    public bool Autotarget;
}
