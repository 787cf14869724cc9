/*
 * Camouflage entries are defined in a CamouflageList asset and served through a static dictionary
 * keyed by ID. Both static properties load the asset named CamouflageList from Resources on first
 * access, and the same load also caches its tutorial texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Camouflage
{
    public string Name;
    public int ID;
    public Texture Texture;
    public Price Price;
    public RequirementType Requirement;

    public int SortOrder;
}

[CreateAssetMenu(fileName = "Assets/Resources/CamouflageList", menuName = "GameConfigs/Base/CamouflageList", order = 1)]
public class CamouflageList : ScriptableObject
{
    [SerializeField]
    private Camouflage[] items;
    [SerializeField]
    private Texture tutorialCamouflage;

    static Dictionary<int, Camouflage> camouflages;
    static Texture tutorialTexture;

    public static Dictionary<int, Camouflage> Camouflages
    {
        get
        {
            if (camouflages == null)
                Init();

            return camouflages;
        }
    }

    public static Texture TutorialCamouflage
    {
        get
        {
            // Checks the dictionary, not the texture, so a null tutorial texture does not cause a
            // reload.
            if (camouflages == null)
                Init();
            return tutorialTexture;
        }
    }

    private static void Init()
    {
        camouflages = new Dictionary<int, Camouflage>();
        var list = Resources.Load<CamouflageList>("CamouflageList");
        for (int i = 0; i < list.items.Length; i++)
        {
            // Dictionary.Add throws on a duplicate ID, so IDs in the asset must be unique.
            camouflages.Add(list.items[i].ID, list.items[i]);
        }

        tutorialTexture = list.tutorialCamouflage;
    }
}
