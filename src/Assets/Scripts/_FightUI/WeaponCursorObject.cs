/*
 * Keeps a crosshair image over a world point. Show sets the followed transform, sprite and colour,
 * Update moves the image each frame to the fight UI's screen position for that point, and Hide
 * clears the target and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
	//Прицел оружия: держится на экранной позиции точки выстрела
	public class WeaponCursorObject : MonoBehaviour
	{
		public Image Icon;

		private FightUI _fightUI;
		private Transform _target;

		public void Init(FightUI fightUI)
		{
			_fightUI = fightUI;
			Hide();
		}

		public void Show(Transform target, Sprite sprite, Color color)
		{
			_target = target;
			Icon.sprite = sprite;
			Icon.color = color;
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			_target = null;
			gameObject.SetActive(false);
		}

		void Update()
		{
			if (_target != null)
				transform.localPosition = _fightUI.GetScreenPosition(_target.position);
		}
	}
}
