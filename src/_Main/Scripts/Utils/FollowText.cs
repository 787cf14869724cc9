/*
 * Sets this object's local x to the text's local x plus half its preferred width plus Offset; for
 * example x 10, width 40 and Offset 5 give 35.
 */
using UnityEngine;
using UnityEngine.UI;

//Иконка, которая стоит справа от текста
public class FollowText : MonoBehaviour
{
	public Text FollowedText;
	public float Offset;

	public void SetIcon()
	{
		Vector3 position = transform.localPosition;
		position.x = FollowedText.transform.localPosition.x + FollowedText.preferredWidth / 2 + Offset;
		transform.localPosition = position;
	}
}
