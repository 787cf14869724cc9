/*
 * Serializable rank entry: a display name, the level where the rank begins and its icon.
 */
using System;
using UnityEngine;

[Serializable]
public class RankInfo {
	public string Name;
	public int Level;
	public Sprite Icon;
}
