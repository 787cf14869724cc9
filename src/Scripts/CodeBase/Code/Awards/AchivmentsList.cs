/*
 * Asset holding achievement creation entries, made from the editor's GameConfigs menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/AchivmentsList", menuName = "GameConfigs/Base/AchivmentsList", order = 1)]
public class AchivmentsList : ScriptableObject
{
    public AchivmentsManager.AchivmentCreateInfo[] AchivmentsInfo;
}
