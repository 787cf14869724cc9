/*
 * Decal definitions, each placed on the head or the side, are loaded from the DecalsList asset in
 * Resources into a static dictionary keyed by ID the first time Decals is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Decal
{
    public enum DecalPlace { Head, Side }
    public string Name;
    public int ID;
    public Texture Texture;
    public Price Price;
    public RequirementType Requirement;
    public DecalPlace Place;
    public int SortOrder;
}

[CreateAssetMenu(fileName = "Assets/Resources/DecalsList", menuName = "GameConfigs/Base/DecalsList", order = 1)]
public class DecalsList : ScriptableObject
{
    [SerializeField]
    private Decal[] items;

    static Dictionary<int, Decal> decals;

    public static Dictionary<int, Decal> Decals
    {
        get
        {
            if (decals == null)
                Init();

            return decals;
        }
    }

    static void Init()
    {
        decals = new Dictionary<int, Decal>();
        var list = Resources.Load<DecalsList>("DecalsList");
        for (int i = 0; i < list.items.Length; i++)
        {
            // Add throws on a duplicate ID, so IDs in the asset must be unique.
            decals.Add(list.items[i].ID, list.items[i]);
        }
    }
}
