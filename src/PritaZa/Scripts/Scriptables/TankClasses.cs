/*
 * Serializable tank class entry with a name and an icon.
 */
using System;

using UnityEngine;

[Serializable]
public class TankClass {
	public string Name;
	public Sprite Icon;
}
