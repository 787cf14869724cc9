/*
 * Sets up the in-battle interface for the player's machine and then serves it at runtime. Init
 * must run first. It registers the static instance that other fight overlays parent under and
 * initializes the machine with the shared player parameters. It then wires the camera, targeting,
 * health bar and a shot button for each installed weapon slot, and starts the match timer outside
 * the tutorial. Weapon cursors come from a pool of child objects that SetWeaponCursor hands out
 * and takes back, keyed by the fire point each one follows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
#region FightUI

namespace FightUI
{
	public class FightUI : MonoBehaviour
	{
		public PersMove MoveControl;
		public TankCameraControll CameraControll;
		public Transform WeaponCursorParent;
		public AutoTargetController AutoTargetController;
		public ShotButton MachinegunShot;
		public ShotButton SpecialShot;
		public ShotButton ActionButton;
		public TankRecover TankRecover;
		public AutotargetSupport AutotargetSupport;
		public TopPanel TopPanel;
		public BinocularsPanel BinocularsPanel;
		public TargetDamage TargetDamage;
		public CanvasGroup FadeCanvasGroup;
		public RectTransform MoveControlField;
		public GameObject BinocularsButton;
		public UpperIndicatorScore UpperIndicatorScore;
		public Button PauseButton;
		public EasyHideAnimator StatisticsButton;

		private static FightUI instance;

		/// <summary>
		/// Parent of the active interface, used as the attach point for overlays created on demand.
		/// It is null before any Init.
		/// </summary>
		public static Transform MainTransform
		{
			get
			{
				if (instance != null)
				{
					return instance.transform.parent;
				}
				return null;
			}
		}

		private TankController _mechController;
		private WeaponController _weaponController;
		/// <summary>
		/// Cursors now in use, keyed by the fire point each one follows; _weaponCursorList holds
		/// the free ones.
		/// </summary>
		private Dictionary<Transform, WeaponCursorObject> _weaponCursors;
		private List<WeaponCursorObject> _weaponCursorList;
		private Camera _camera;
		private WorldController _worldController;

		private bool _initialized;

		public void Init(WorldController worldController, Transform cameraTransform)
		{
			// Set first so that MainTransform is valid for anything created during the rest of
			// Init.
			instance = this;
			TopPanel.transform.parent.SetParent(null);
			FadeCanvasGroup.alpha = 0;
			FadeCanvasGroup.DOFade(1f, 1f);
			MoveControl.Reset();
			StatisticsButton.Init(false);
			if (!PolygonTutorial.isActive)
			{
				StatisticsButton.InstantShow();
			}
			gameObject.SetActive(true);

			_worldController = worldController;

			CheckEventSystem();

			_weaponCursors = new Dictionary<Transform, WeaponCursorObject>();
			_weaponCursorList = WeaponCursorParent.GetListOf<WeaponCursorObject>(true);
			for (int i = 0; i < _weaponCursorList.Count; i++)
			{
				_weaponCursorList[i].Init(this);
			}

			_weaponController = WorldController.PlayerMachine.GetComponent<WeaponController>();

			_camera = cameraTransform.GetComponentInChildren<Camera>();

			FightMessages.Clear();
			FightMedals.Clear();

			// This call names the method by string, so renaming SendFpsAnalitics breaks it without
			// a compile error. It runs ten seconds after Init.
			Invoke("SendFpsAnalitics", 10f);

			_mechController = WorldController.PlayerMachine.GetComponent<TankController>();
			_mechController.PlayerParams = StaticData.PlayerParams;
			_mechController.Init(
				StaticData.PlayerParams,
				StaticData.Technologies[StaticData.PlayerParams.TankID],
				() => { return MoveControl.Direction; },
				false);
			// The camera's sniper-state callback is passed straight to the weapon controller.
			CameraControll.Init(_mechController, AutoTargetController, cameraTransform, state =>
			{
				_weaponController.SniperState = state;
			});
			CameraControll.gameObject.SetActive(true);
			_mechController.OnHealthChange.AddListener(val =>
			{
				TopPanel.HealthBar.fillAmount = val;
			});
			TopPanel.HealthBar.fillAmount = _mechController.health;
			TopPanel.Name.text = _mechController.Name;

			TankRecover.Init(_mechController.rigidbody, MoveControl, _worldController.StartPosition, CameraControll);
			AutoTargetController.SetTargettingTransform(CameraControll.CameraTransform);
			AutoTargetController.ResetTarget();
			AutotargetSupport.Init(AutoTargetController, CameraControll);
			TargetDamage.Init();
			// Each installed slot gets its button, reload display and cursor. A missing slot hides
			// its button, so a machine without an action weapon shows no action button.
			if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Machinegun))
			{
				MachinegunShot.ShowReload = _weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].Weapon.ShowButtonDelay;
				MachinegunShot.gameObject.SetActive(true);
				MachinegunShot.Init(() => { return _weaponController.ShotDelay(Weapon.WeaponPlace.Machinegun); },
					() => { _weaponController.ShotMachinegun(); },
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].Weapon.ButtonIcon, CameraControll.CorrectCameraByShootingButton);
				SetWeaponCursor(_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].WeaponObject.FirePoint,
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.Machinegun].Weapon.CursorIcon,
					new Color(0.2f, 1, 0f, 0.772f));
			}
			else
			{
				MachinegunShot.gameObject.SetActive(false);
			}

			if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun))
			{
				SpecialShot.ShowReload = _weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Weapon.ShowButtonDelay;
				SpecialShot.gameObject.SetActive(true);
				SpecialShot.Init(() => { return _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun); },
					() => { _weaponController.ShotSpecial(); },
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Weapon.ButtonIcon, CameraControll.CorrectCameraByShootingButton);
				SetWeaponCursor(_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint,
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Weapon.CursorIcon,
					new Color(0.2f, 1, 0f, 0.772f), Weapon.WeaponPlace.SpecialGun);
			}
			else
			{
				SpecialShot.gameObject.SetActive(false);
			}

			if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.Action))
			{
				ActionButton.ShowReload = _weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].Weapon.ShowButtonDelay;
				ActionButton.gameObject.SetActive(true);
				ActionButton.Init(() => { return _weaponController.ShotDelay(Weapon.WeaponPlace.Action); },
					() => { _weaponController.SpecialAction(); },
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].Weapon.ButtonIcon, CameraControll.CorrectCameraByShootingButton);
				SetWeaponCursor(_weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].WeaponObject.FirePoint,
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.Action].Weapon.CursorIcon,
					new Color(0.2f, 1, 0f, 0.772f), Weapon.WeaponPlace.Action);
			}
			else
			{
				ActionButton.gameObject.SetActive(false);
			}

			TopPanel.Init();
			TopPanel.InstantHide();
			TopPanel.Show();

			// BinocularsPanel looks up the cursor made for the special gun's fire point above.
			// This block must stay after the SpecialGun cursor setup, or the dictionary lookup
			// throws.
			if (_weaponController.CurrentWeapons.ContainsKey(Weapon.WeaponPlace.SpecialGun))
			{
				BinocularsPanel.Init(() => { return _mechController.health; },
					() => { return _weaponController.ShotDelay(Weapon.WeaponPlace.SpecialGun); },
					_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].Weapon,
					_weaponCursors[_weaponController.CurrentWeapons[Weapon.WeaponPlace.SpecialGun].WeaponObject.FirePoint].transform
				);
				BinocularsPanel.Show(false);
			}
			else
			{
				BinocularsPanel.gameObject.SetActive(false);
				BinocularsButton.SetActive(false);
			}

			// The player goes at index 0 and each duelist after it, so three duelists give an
			// array of four entries.
			MapActiveObject[] list = new MapActiveObject[WorldController.TankDuelistList.Count + 1];
			list[0] = WorldController.PlayerMachine;
			for (int i = 0; i < WorldController.TankDuelistList.Count; i++)
				list[i + 1] = WorldController.TankDuelistList[i].MapActiveObject;

			DeathmatchStatistics.Init(list, GameController.instance);

			if (!PolygonTutorial.isActive)
			{
				Debug.Log("Timer Start");
				float time = 180; //3 мин
				// Tutorial step 9 is checked before the starter battle, so it keeps 180 seconds
				// even in a starter battle. Any other starter battle gets 120.
				if (HungarTutorial.GetStep() == 9)
				{
					time = 180;
				}
				else if (BotDifficulty.IsStarterBattle())
				{
					time = 120;
				}
				TopPanel.StartTimer(time, () => GameController.instance.GameOver(string.Empty));
			}

			if (PolygonTutorial.isActive)
			{
				TopPanel.gameObject.SetActive(false);
				StatisticsButton.InstantHide();
				PauseButton.interactable = false;
			}

			UpperIndicatorScore.Init();

			_initialized = true;
		}

		/// <summary>
		/// Damage multiplier from camera zoom: 1 + (zoom - 1) / 2 * 1.5, never below 1. Zoom 3
		/// gives 2.5, and zoom 1 or less gives 1.
		/// </summary>
		float BonusDamage()
		{
			float res = 1 + (CameraControll.CameraZoom - 1) / 2 * 1.5f;
			if (res < 1)
				res = 1;
			return res;
		}

		public void ShowBinoculars(bool show)
		{
			if (show)
			{
				TopPanel.Hide();
				BinocularsPanel.Show(true);
			}
			else
			{
				// The top panel stays hidden in the tutorial when the binoculars close.
				if (!PolygonTutorial.isActive)
					TopPanel.Show();
				BinocularsPanel.Show(false);
			}
		}

		/// <summary>
		/// Re-initializes the player's machine with the current shared parameters and reattaches
		/// the health bar. It then returns to the normal view with the binoculars panel at its
		/// reset position.
		/// </summary>
		public void PlayerReInit()
		{
			_mechController.Init(
				StaticData.PlayerParams,
				StaticData.Technologies[StaticData.PlayerParams.TankID],
				() => { return MoveControl.Direction; },
				false);
			_mechController.OnHealthChange.AddListener(val =>
			{
				TopPanel.HealthBar.fillAmount = val;
			});
			TopPanel.HealthBar.fillAmount = _mechController.health;

			ShowBinoculars(false);
			BinocularsPanel.ResetPosition();
		}

		private void SendFpsAnalitics()
		{
			GameObject fpsAnalitics = new GameObject("FPSAnalitics");
			fpsAnalitics.AddComponent<FPSAnalitics>();
			fpsAnalitics.transform.SetParent(null);
		}

		/// <summary>
		/// Assigns, updates or releases the cursor for a fire point. A known point with a sprite is
		/// redrawn. A known point with a null sprite returns its cursor to the end of the free
		/// pool. A new point takes the first free cursor, so at least one cursor must be free.
		/// </summary>
		public void SetWeaponCursor(Transform targetTransform, Sprite sprite = null, Color color = default(Color), Weapon.WeaponPlace place = Weapon.WeaponPlace.Machinegun)
		{
			if (_weaponCursors.ContainsKey(targetTransform))
			{
				if (sprite != null)
				{
					_weaponCursors[targetTransform].Show(targetTransform, sprite, color);
				}
				else
				{
					_weaponCursorList.Add(_weaponCursors[targetTransform]);
					_weaponCursors[targetTransform].Hide();
					_weaponCursors.Remove(targetTransform);
				}
			}
			else
			{
				_weaponCursorList[0].Show(targetTransform, sprite, color);
				_weaponCursors.Add(targetTransform, _weaponCursorList[0]);
				_weaponCursorList.RemoveAt(0);
			}
		}

		/// <summary>
		/// This guard keeps the per-step update from using fields before Init has filled them.
		/// </summary>
		private void FixedUpdate()
		{
			if (!_initialized)
				return;
			UpdateCursors();
		}

		private void UpdateCursors()
		{
		}

		public void PauseShow()
		{
			if (GameController.isGame)
			{
				PauseWindow.Show(_worldController.GameController);
			}
		}

		/// <summary>
		/// Converts a world point to this interface's local units by dividing screen pixels by the
		/// local scale; pixel x 800 at scale 2 gives 400.
		/// </summary>
		public Vector2 GetScreenPosition(Vector3 position)
		{
			Vector3 result = _camera.WorldToScreenPoint(position);
			// Negative depth means the point is behind the camera, and (-100, -100) places it off
			// screen.
			if (result.z < 0)
			{
				return -100 * Vector2.one;
			}
			float x = result.x / transform.localScale.x;
			float y = result.y / transform.localScale.y;
			return new Vector2(x, y);
		}

		/// <summary>
		/// When the scene has no EventSystem, creates one with a standalone input module under the
		/// grandparent, so that the buttons receive input.
		/// </summary>
		void CheckEventSystem()
		{
			if (FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null)
			{
				GameObject eventSystem = new GameObject("eventSystem");
				eventSystem.transform.SetParent(transform.parent.parent);
				eventSystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
				eventSystem.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
			}
		}

		public void ShowStatistics()
		{
			DeathmatchStatistics.ShowInfo();
			Amplitude.Instance.logEvent("open_scoreboard_by_button");
		}

		public void Hide()
		{
			// SetUpdate(true) runs the fade on unscaled time, so it still plays while the time
			// scale is zero.
			FadeCanvasGroup.DOFade(0, 1f).SetUpdate(true);
		}
	}
}
#endregion FightUI
