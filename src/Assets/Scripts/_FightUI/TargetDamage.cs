using UnityEngine;

namespace FightUI
{
	//Урон по цели: скрыт до первого попадания
	public class TargetDamage : MonoBehaviour
	{
		public void Init()
		{
			gameObject.SetActive(false);
		}
	}
}
