/*
 * Init stores the auto-target controller and the fight camera that this component links together.
 */
using UnityEngine;

namespace FightUI
{
	//Помощь автонаведения: связывает автонаведение с камерой боя
	public class AutotargetSupport : MonoBehaviour
	{
		private AutoTargetController _autoTarget;
		private TankCameraControll _cameraControll;

		public void Init(AutoTargetController autoTarget, TankCameraControll cameraControll)
		{
			_autoTarget = autoTarget;
			_cameraControll = cameraControll;
		}
	}
}
