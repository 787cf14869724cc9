/*
 * Flashes top, bottom, left and right images to show where a hit came from relative to the camera.
 * A single instance is taken in Awake, or created on first use from a Resources prefab under
 * FightUI.MainTransform. The static entry points forward to that instance. A new hit on a side
 * kills that side's running sequence and starts a new one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FightUI
{
	public class HitWarning : MonoBehaviour
	{
		[SerializeField]
		private Image top;
		[SerializeField]
		private Image bottom;
		[SerializeField]
		private Image left;
		[SerializeField]
		private Image right;

		private Sequence topTween;
		private Sequence bottomTween;
		private Sequence leftTween;
		private Sequence rightTween;

		private Color showColor = Color.white;
		private Color hideColor = new Color(1f, 1f, 1f, 0f);

		private static HitWarning instance;

		private Transform cameraTransform;

		private static void CheckInstance()
		{
			if (instance != null)
				return;
			GameObject warning = Instantiate(Resources.Load<GameObject>("Prefab/Game/FightUI/HitWarning"));
			warning.transform.parent = FightUI.MainTransform;
			instance = warning.GetComponent<HitWarning>();
			// When the prefab is active, Awake runs during Instantiate and already sets instance
			// and calls Init, so Init can run twice here.
			instance.Init();
		}

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
				instance.Init();
			}
		}

		void OnDestroy()
		{
			instance = null;
		}

		public static void ShowHitByPoint(Vector3 point)
		{
			CheckInstance();
			instance.HitByPoint(point);
		}

		public static void ShowHitByDirection(Vector3 direction)
		{
			CheckInstance();
			instance.HitByDirection(direction);
		}

		public void Init()
		{
			if (topTween != null)
				topTween.Kill();
			if (bottomTween != null)
				bottomTween.Kill();
			if (leftTween != null)
				leftTween.Kill();
			if (rightTween != null)
				rightTween.Kill();

			top.color = hideColor;
			bottom.color = hideColor;
			left.color = hideColor;
			right.color = hideColor;
			cameraTransform = StaticController.Camera.transform;
		}

		/// <summary>
		/// Fades in to the given alpha over 0.13 s, holds for 0.22 s, then fades out over 0.35 s,
		/// for 0.7 s in all.
		/// </summary>
		private Sequence InitSequence(Image target, float value)
		{
			Sequence sequence = DOTween.Sequence();
			Color color = new Color(showColor.r, showColor.g, showColor.b, value);
			sequence.Append(target.DOColor(color, 0.13f));
			sequence.AppendInterval(0.22f);
			sequence.Append(target.DOColor(hideColor, 0.35f));
			sequence.Play();
			return sequence;
		}

		private void HitByPoint(Vector3 point)
		{
			// The vector points from the hit toward the camera, so a hit in front gives a negative
			// forward component.
			HitByDirection(cameraTransform.position - point);
		}

		private void HitByDirection(Vector3 direction)
		{
			// Components are not normalized, so the alpha grows with the vector's length. Forward
			// -0.8 and right 0.3 light the top at 0.8 and the left at 0.3.
			float forwardDirection = Vector3.Dot(cameraTransform.forward, direction);
			float rightDirection = Vector3.Dot(cameraTransform.right, direction);

			if (forwardDirection < 0)
			{
				topTween.Kill();
				topTween = InitSequence(top, -forwardDirection);
			}
			else if (forwardDirection > 0)
			{
				bottomTween.Kill();
				bottomTween = InitSequence(bottom, forwardDirection);
			}

			if (rightDirection > 0)
			{
				leftTween.Kill();
				leftTween = InitSequence(left, rightDirection);
			}
			else if (rightDirection < 0)
			{
				rightTween.Kill();
				rightTween = InitSequence(right, -rightDirection);
			}
		}
	}
}
