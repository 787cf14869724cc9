/*
 * Animates a Text with a row of dots that grows from none up to count, then starts again from
 * none. It steps every delay seconds of unscaled time, so it keeps running while the game is
 * paused.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class WaitingDots : MonoBehaviour
{
    [SerializeField]
    private float delay;
    [SerializeField]
    private int count;

    private int currentCount;
    private Text textComponent;

    private float currentTime;
    
	private void Update ()
    {
        currentTime += Time.unscaledDeltaTime;
        if (currentTime >= delay)
	    {
	        if (textComponent == null)
	        {
	            textComponent = GetComponent<Text>();
	        }
            StringBuilder builder = new StringBuilder();
	        for (int i = 0; i < currentCount; i++)
	        {
	            builder.Append('.');
	        }
	        textComponent.text = builder.ToString();
	        // For count 3 the text shows 0, 1, 2, 3, then 0 dots again; taking the remainder by
	        // count + 1 lets the full count appear.
	        currentCount = ++currentCount % (count + 1);
	        currentTime = 0;
	    }
	}
}
