/*
 * Gives each tank its own copy of a shared skin material and fills in the camouflage and decal
 * textures from a list of equipped item IDs. Init must run before Refresh, because it builds the
 * per-tank material that Refresh writes into. IsVisible reports whether any of the reskinned
 * renderers is currently visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankSkinController : MonoBehaviour {
    [SerializeField]
    private Material    baseMaterial;
    [SerializeField]
    private Texture     defaultTexture;

    [SerializeField]
    private List<Renderer>  meshes;

    private Material    currentMaterial;

    public void Init(int[] equipedList)
    {
        // When no renderers are set in the inspector, child renderers (including inactive ones)
        // are collected, but only those still using baseMaterial. This must run before the swap
        // below, because afterwards they no longer match.
        if (meshes == null || meshes.Count == 0)
        {
            meshes = new List<Renderer>();

            var renderers = GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].sharedMaterial == baseMaterial)
                    meshes.Add(renderers[i]);
            }
        }

        // A fresh copy per call, so textures set here affect only this tank and not others sharing
        // baseMaterial.
        currentMaterial = new Material(baseMaterial);
        if (WorldController.WorldLight != null)
            currentMaterial.SetVector("_LightDirection", -WorldController.WorldLight.transform.forward);
        else
            currentMaterial.SetVector("_LightDirection", -FindObjectOfType<Light>().transform.forward);

        for (int i = 0; i < meshes.Count; i++)
            meshes[i].sharedMaterial = currentMaterial;

        Refresh(equipedList);
    }

    public void Refresh(int[] equipedList)
    {
        // Slot 0 is the camouflage: -1 selects the tutorial texture, while 0, an unknown ID or an
        // empty list falls back to defaultTexture.
        if (equipedList.Length > 0 && equipedList[0] == -1)
            currentMaterial.SetTexture("_CamoTex", CamouflageList.TutorialCamouflage);
        else
            currentMaterial.SetTexture("_CamoTex", equipedList.Length > 0 && equipedList[0] != 0 && CamouflageList.Camouflages.ContainsKey(equipedList[0]) ? CamouflageList.Camouflages[equipedList[0]].Texture : defaultTexture);
        // Slots 1 and 2 are decals; a missing slot or an unknown ID clears the texture to null.
        currentMaterial.SetTexture("_Decal0Tex", equipedList.Length > 1 && DecalsList.Decals.ContainsKey(equipedList[1]) ? DecalsList.Decals[equipedList[1]].Texture : null);
        currentMaterial.SetTexture("_Decal1Tex", equipedList.Length > 2 && DecalsList.Decals.ContainsKey(equipedList[2]) ? DecalsList.Decals[equipedList[2]].Texture : null);
    }

    /// <summary>
    /// Editor menu action that writes the light direction into the shared baseMaterial itself, not
    /// into a per-tank copy.
    /// </summary>
    [ContextMenu("SetLight")]
    private void SetLight()
    {
        baseMaterial.SetVector("_LightDirection", -FindObjectOfType<Light>().transform.forward);
    }

    public bool IsVisible()
    {
        // With no renderers to check, the tank is treated as visible.
        if (meshes == null || meshes.Count == 0)
            return true;

        for (int i = 0; i < meshes.Count; i++)
        {
            if (meshes[i].isVisible)
                return true;
        }
        return false;
    }
}
