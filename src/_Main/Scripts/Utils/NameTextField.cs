/*
 * Scales a Text's font down toward fitting MaxWidth, never below MinSize. It runs on every
 * assignment through the text property.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameTextField : MonoBehaviour
{
	public int MinSize;
	public int MaxSize;
	public float MaxWidth;
	public FollowText AttachedFollowText;

	private Text textComponent;

	public Text TextComponent
	{
		get { return textComponent; }
	}

	public string text
	{
		get
		{
			CheckTextComponent();
			return textComponent.text;
		}

		set
		{
			CheckTextComponent();
			textComponent.text = value;
			RefreshSize();
		}
	}

	void Awake()
	{
		CheckTextComponent();
	}

	[ContextMenu("Refresh Size")]
	public void RefreshSize()
	{
		CheckTextComponent();
		if (textComponent.fontSize != MaxSize)
		{
			// Measuring at MaxSize first means each resize starts from the same base size.
			textComponent.fontSize = MaxSize;
		}
		float preferredWidth = textComponent.preferredWidth;
		if (preferredWidth > MaxWidth)
		{
			// The size scales by the width ratio. MaxSize 40, MaxWidth 200 and width 400 give 20,
			// but a MinSize of 24 would raise that to 24.
			float possibleSizeFloat = MaxSize * MaxWidth / preferredWidth;
			if (possibleSizeFloat < MinSize)
			{
				textComponent.fontSize = MinSize;
			}
			else
			{
				textComponent.fontSize = (int)possibleSizeFloat;
			}
		}
		if (AttachedFollowText != null)
		{
			AttachedFollowText.SetIcon();
		}
	}

	private void CheckTextComponent()
	{
		if (textComponent == null)
		{
			textComponent = GetComponent<Text>();
		}
	}
}
