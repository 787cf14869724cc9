using System.Collections.Generic;
using UnityEngine;

namespace FightUI
{
	//Замер FPS в бою: средний FPS за 10 секунд уходит в аналитику
	public class FPSAnalitics : MonoBehaviour
	{
		private const float Period = 10f;

		private float _start;
		private int _frames;

		void Start()
		{
			_start = Time.realtimeSinceStartup;
		}

		void Update()
		{
			_frames++;
			float time = Time.realtimeSinceStartup - _start;
			if (time < Period)
				return;
			Amplitude.Instance.logEvent("fps", new Dictionary<string, object> { { "fps", (int)(_frames / time) } });
			Destroy(gameObject);
		}
	}
}
