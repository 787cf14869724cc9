using UnityEngine;
using UnityEngine.UI;

public class MissionInfoString : MonoBehaviour
{
	public Image Icon;
	public Text Text;

	public void Show(string text, Sprite icon=null, Color color = default(Color))
	{
		Text.text = text;
		if (icon != null)
		{
			Icon.sprite = icon;
			Icon.gameObject.SetActive(true);
			Icon.color = color;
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
