/*
 * Pauses the game by setting time scale to zero and showing one pause window, which is found once
 * even if inactive. Its hide callback restores time scale to one.
 */
using UnityEngine;

namespace FightUI
{
	//Окно паузы: время игры стоит, пока окно открыто
	public class PauseWindow : ElementAnimator
	{
		private static PauseWindow instance;

		public static void Show(GameController controller)
		{
			if (instance == null)
			{
				instance = FindObjectOfType<PauseWindow>(true);
				instance.Init(false);
				instance.OnHide = () => Time.timeScale = 1f;
			}
			Time.timeScale = 0f;
			instance.Show();
		}
	}
}
