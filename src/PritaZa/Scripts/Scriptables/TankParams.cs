/*
 * Serializable data for one tank: identity, class, price, unlock requirement, the prefabs used,
 * and its stats as a list of typed values.
 */
using System;
using UnityEngine;

[Serializable]
public class TankParams {
	public string Name;
	public int ID;
	public int IdInClass;
	public int Class;
	public Sprite Icon;
	public Price Price;
	public RequirementType Requirements;
	public GameObject Prefab;
	public GameObject HungarPrefab;
	public string Description;
    public TankStat[] Params;
    public float Strenght;
    public float Coins;
    public float Experience;
}

[Serializable]
public class TankStat {
	public enum StatType  {
		Damage, ShootSpeed, Health, Speed, Mobility
	}

	public StatType Type;
	public float Value;
}

/// <summary>
/// A stat entry that also carries a Sprite for showing that stat.
/// </summary>
[Serializable]
public class TankStatWithIcon : TankStat {
	public Sprite Icon;
}
