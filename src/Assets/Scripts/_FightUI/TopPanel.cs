using System;
using UnityEngine.UI;

namespace FightUI
{
	//Верхняя панель боя: здоровье, имя игрока и таймер боя
	public class TopPanel : ElementAnimator
	{
		public Image HealthBar;
		public Text Name;
		public LevelTimer LevelTimer;

		public void Init()
		{
			Init(false);
		}

		public void StartTimer(float time, Action onTimerEnd)
		{
			LevelTimer.StartTimer(time, onTimerEnd);
		}
	}
}
