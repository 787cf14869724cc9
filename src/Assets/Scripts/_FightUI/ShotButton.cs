/*
 * Fires a weapon from a UI button while it is held and shows the remaining reload as a fill. Init
 * supplies the delay query, the fire action and the press callback, and nothing runs before it.
 * Pressing fires at once, then Update retries every frame until release, but a shot happens only
 * when the delay reads zero.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FightUI
{
	//Кнопка выстрела: стреляет, пока нажата, показывает перезарядку
	public class ShotButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public Image Icon;
		public Image Reload;
		public bool ShowReload;

		private Func<float> _shotDelay;
		private Action _shot;
		private Action _onPress;
		private float _reloadTime;
		private bool _pressed;

		public void Init(Func<float> shotDelay, Action shot, Sprite icon, Action onPress)
		{
			_shotDelay = shotDelay;
			_shot = shot;
			_onPress = onPress;
			Icon.sprite = icon;
			Reload.gameObject.SetActive(false);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			_pressed = true;
			_onPress();
			Shot();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			_pressed = false;
		}

		private void Shot()
		{
			if (_shotDelay() > 0)
				return;
			_shot();
			// This is read after the shot, so it holds the full reload just started; for example,
			// 2 s in full with 0.5 s left gives a fill of 0.25.
			_reloadTime = _shotDelay();
		}

		void Update()
		{
			if (_shotDelay == null)
				return;
			if (_pressed)
				Shot();
			float delay = _shotDelay();
			Reload.gameObject.SetActive(ShowReload && delay > 0);
			if (delay > 0)
				Reload.fillAmount = delay / _reloadTime;
		}
	}
}
