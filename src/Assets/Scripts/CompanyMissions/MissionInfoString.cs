/*
 * Shows or hides one text row with an optional icon. The icon is tinted with the given color or
 * white, and it is hidden when no sprite is passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionInfoString : MonoBehaviour
{
	public Image Icon;
	public Text Text;

	public void Show(string text, Sprite icon=null, Color? color = null)
	{
		Text.text = text;
		if (icon != null)
		{
			Icon.sprite = icon;
			Icon.gameObject.SetActive(true);
			Icon.color = color ?? Color.white;
		}
		else
		{
			Icon.gameObject.SetActive(false);
		}
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
