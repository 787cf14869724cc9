/*
 * Asset holding money icon entries. Instance loads it from Resources "MoneyIconsList" the first
 * time it is read and reuses it afterwards.
 */
using Stores;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/MoneyIconsList", menuName = "GameConfigs/Base/MoneyIconsList", order = 1)]
public class MoneyIconsList : ScriptableObject {
	private static MoneyIconsList instance;
	public static MoneyIconsList Instance {
		get {
			if (instance == null) {
				instance = Resources.Load<MoneyIconsList>("MoneyIconsList");
			}
			return instance;
		}
	}
	public MoneyIcon[] Icons;
}
