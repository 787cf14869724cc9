/*
 * Shows a collapsible mission panel. When collapsed it shows an icon; when expanded it shows text
 * rows built from the mission controller's primary and secondary targets. Init collapses the panel
 * and fills the rows, then fills them again on every mission progress event. Show switches between
 * the two sizes with a one-second size tween. Each Refresh recomputes the expanded height in
 * FullSize, which the next expand reads.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MissionInfoPanel : MonoBehaviour
{
	public Image Icon;
	public Transform MissionTextParent;
	public Vector2 BaseSize;
	/// <summary>
	/// Expanded size. Refresh overwrites its height, so an open panel keeps its old height until it
	/// is collapsed and expanded again.
	/// </summary>
	public Vector2 FullSize;
	public Sprite RedPoint, OrangePoint, GreenPoint;

	public bool isActive { get; private set; }

	RectTransform _rectTransform;
	Tween _showTween;

	WorldMissionController _worldMissionController;

	public bool Lock
	{
		get
		{
			return _lock;
		}
		set
		{
			// Locking while expanded collapses the panel first. Show must run before _lock is set,
			// because Show returns early once the lock is on.
			if (value && isActive)
			{
				Show();
			}
			_lock = value;
		}
	}

	bool _lock;

	List<MissionInfoString> _infoStrings;

	public void Init(WorldMissionController worldMissionController)
	{
		_worldMissionController = worldMissionController;
		_rectTransform = GetComponent<RectTransform>();
		Icon.gameObject.SetActive(true);
		MissionTextParent.gameObject.SetActive(false);
		isActive = false;
		_rectTransform.sizeDelta = BaseSize;
		_infoStrings = MissionTextParent.GetListOf<MissionInfoString>(true);
		Refresh();
		_worldMissionController.OnMissionProgress.AddListener(val => Refresh());
	}

	public void Show()
	{
		if (_lock)
			return;
		// Killing the running tween stops an old and a new tween from both writing sizeDelta when
		// Show is called mid-animation.
		if (_showTween != null)
			_showTween.Kill();

		// Expanding hides the icon at once and shows the rows only after the panel has grown.
		// Collapsing hides the rows at once and shows the icon only after the panel has shrunk.
		if (!isActive)
		{
			_showTween = DOTween.To(() =>
			{
				return _rectTransform.sizeDelta;
			}, x =>
				{
					_rectTransform.sizeDelta = x;
				}, FullSize, 1).OnComplete(() =>
				{
					MissionTextParent.gameObject.SetActive(true);
				});
			Icon.gameObject.SetActive(false);
		}
		else
		{
			_showTween = DOTween.To(() =>
			{
				return _rectTransform.sizeDelta;
			}, x =>
				{
					_rectTransform.sizeDelta = x;
				}, BaseSize, 1).OnComplete(() =>
				{
					Icon.gameObject.SetActive(true);
				});
			MissionTextParent.gameObject.SetActive(false);
		}
		isActive = !isActive;

	}

	public void Refresh(string text)
	{
		int count = 0;
		_infoStrings[count++].Show(Localizator.s("PrimaryTarget").ToUpper());
		_infoStrings[count++].Show(text);
		// Height is row height times rows shown plus 20; with rows 30 high and 2 rows shown, that
		// gives 80.
		FullSize.y = _infoStrings[0].Text.rectTransform.sizeDelta.y * count + 20;
		// Unused rows are hidden so that text left over from a longer earlier list does not stay
		// on screen.
		while (count < _infoStrings.Count)
			_infoStrings[count++].Hide();
	}

	public void Refresh()
	{
		int count = 0;
		_infoStrings[count++].Show(Localizator.s("PrimaryTarget").ToUpper());


		for (int i = 0; i < _worldMissionController.Targets.Length; i++)
		{
			// Each row reads Description: done/total, where done counts the targets whose isActive
			// is false. Destroy targets get the red point with a red tint; the others get the
			// green point with white.
			_infoStrings[count++].Show(
				Localizator.s(_worldMissionController.Targets[i].Description)
				+ ": " + _worldMissionController.Targets[i].Target.Count(x => !x.isActive) + "/" + _worldMissionController.Targets[i].Target.Length, 
				_worldMissionController.Targets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy ? RedPoint : GreenPoint,
				_worldMissionController.Targets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy ? Color.red : Color.white);
		}
		if (_worldMissionController.SecondaryTargets != null && _worldMissionController.SecondaryTargets.Length > 0)
		{
			_infoStrings[count++].Show(Localizator.s("SecondaryTarget").ToUpper());
			for (int i = 0; i < _worldMissionController.SecondaryTargets.Length; i++)
			{
				_infoStrings[count++].Show(
				Localizator.s(_worldMissionController.SecondaryTargets[i].Description)
				+ ": " + _worldMissionController.SecondaryTargets[i].Target.Count(x => !x.isActive) + "/" + _worldMissionController.SecondaryTargets[i].Target.Length,
					_worldMissionController.SecondaryTargets[i].TargetAction == WorldMissionController.MissionTarget.ActionType.Destroy ? OrangePoint: GreenPoint,
					Color.white);
			}
		}
		FullSize.y = _infoStrings[0].Text.rectTransform.sizeDelta.y * count + 20;
		while (count < _infoStrings.Count)
			_infoStrings[count++].Hide();
	}
}
