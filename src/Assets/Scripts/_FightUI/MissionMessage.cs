/*
 * Gives static access to one tutorial message used for mission text during a fight. The instance
 * comes from Awake, or is created from a Resources prefab under FightUI.MainTransform. Each static
 * setter and Show first creates the instance if needed, then forwards to the wrapped message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
	public class MissionMessage : MonoBehaviour
	{
		[SerializeField]
		private TutorialMessage tutorialMessage;

		private static MissionMessage instance;

		public static Action OnShow
		{
			set
			{
				CheckInstance();
				instance.tutorialMessage.OnShow = value;
			}
		}

		public static Action OnHide
		{
			set
			{
				CheckInstance();
				instance.tutorialMessage.OnHide = value;
			}
		}

		public static Action OnStartShow
		{
			set
			{
				CheckInstance();
				instance.tutorialMessage.OnStartShow = value;
			}
		}

		public static Action OnStartHide
		{
			set
			{
				CheckInstance();
				instance.tutorialMessage.OnStartHide = value;
			}
		}

		private static void CheckInstance()
		{
			if (instance != null)
				return;

			var message = Instantiate(Resources.Load<GameObject>("Prefab/Game/FightUI/MissionMessage"));
			message.transform.parent = FightUI.MainTransform;

			// Awake normally sets instance during Instantiate when the prefab is active, so this
			// branch runs only if Awake did not.
			if (instance == null)
			{
				instance = message.GetComponent<MissionMessage>();
				instance.tutorialMessage.Init(false);
				instance.tutorialMessage.InstantHide();
			}
		}

		public static void Show(string text, string secondText = "", float hideTimer = 0)
		{
			CheckInstance();
			instance.tutorialMessage.Show(text, secondText, hideTimer);
		}

		private void Awake()
		{
			if (instance == null)
			{
				instance = this;
				tutorialMessage.Init(false);
				tutorialMessage.InstantHide();
			}
		}

		private void OnDestroy()
		{
			instance = null;
		}
	}
}
