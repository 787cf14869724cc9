/*
 * Serializable mission definition. Requirements decides whether the mission is available, and Type
 * picks between the two match modes.
 */
using UnityEngine;
using System;

[Serializable]
public class Mission {
	public string Name;
	public Sprite Icon;
	public string Description;
	public int ID;
	public string LevelName;
	public RequirementType Requirements;
	public MissionType Type;
	public enum MissionType {
		Deathmatch,
		TeamDeathmatch
	}
	public float Value;
	public Texture2D ColorCorrect;
	public string StartGirlText;
	public float FuelCost;
	public string MusicName;
	public float BonusRewardCoef;
}
