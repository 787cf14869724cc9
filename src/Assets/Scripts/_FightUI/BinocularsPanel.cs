/*
 * Init takes delegates for health and shot delay, the weapon whose cursor icon is shown, and the
 * normal cursor. Update polls both delegates every frame, and Show swaps the visibility of the
 * panel and the cursor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
	//Панель бинокля (снайперский режим): здоровье, перезарядка главного орудия; прячет обычный прицел орудия
	public class BinocularsPanel : MonoBehaviour
	{
		public Image HealthBar;
		public Image WeaponIcon;
		public GameObject Reload;

		private Func<float> _health;
		private Func<float> _shotDelay;
		private Transform _cursor;
		private Vector3 _startPosition;

		public void Init(Func<float> health, Func<float> shotDelay, Weapon weapon, Transform cursor)
		{
			_health = health;
			_shotDelay = shotDelay;
			_cursor = cursor;
			WeaponIcon.sprite = weapon.CursorIcon;
			// The position is captured at Init, so ResetPosition returns the panel to where it was
			// then.
			_startPosition = transform.localPosition;
		}

		public void Show(bool show)
		{
			gameObject.SetActive(show);
			_cursor.gameObject.SetActive(!show);
		}

		public void ResetPosition()
		{
			transform.localPosition = _startPosition;
		}

		void Update()
		{
			HealthBar.fillAmount = _health();
			Reload.SetActive(_shotDelay() > 0);
		}
	}
}
