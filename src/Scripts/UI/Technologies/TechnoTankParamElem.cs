/*
 * Bar for one tank stat that compares a current value with a new one. Both values are shown
 * multiplied by 1000 and used directly as fill amounts, which Unity clamps to the range 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechnoTankParamElem : MonoBehaviour
{
    public Image FillGreen;
    public Image FillOrange;
    public Color FillPositive;
    public Color FillNegative;
    public Text Name;
    public Text Value;
    public Text DeltaValue;
    public Image Icon;
    public Color PositiveDeltaColor;
    public Color NegativeDeltaColor;

    public void Show(string name, float value, float newValue, Sprite icon)
    {
        Name.text = Localizator.s(name);
        Value.text = (value * 1000).ToString("F0");

        // The delta is scaled, then rounded; a zero delta hides the text. For example, 0.512 to
        // 0.520 shows "+8", and 0.5 to 0.4 shows "-100".
        int delta = Mathf.RoundToInt((newValue - value) * 1000);
        if (delta == 0)
        {
            DeltaValue.gameObject.SetActive(false);
        }
        else
        {
            DeltaValue.gameObject.SetActive(true);
            if (delta > 0)
            {
                DeltaValue.text = "+" + delta;
                DeltaValue.color = PositiveDeltaColor;
            }
            else
            {
                DeltaValue.text = delta.ToString();
                DeltaValue.color = NegativeDeltaColor;
            }
        }

        // The lower value always goes in the green fill and the higher in the orange one, whose
        // color marks a gain or a loss. For example, 0.4 to 0.6 fills green to 0.4 and orange to
        // 0.6 in the positive color.
        if (newValue >= value)
        {
            FillGreen.fillAmount = value;
            FillOrange.fillAmount = newValue;
            FillOrange.color = FillPositive;
        }
        else
        {
            FillGreen.fillAmount = newValue;
            FillOrange.fillAmount = value;
            FillOrange.color = FillNegative;
        }
        Icon.sprite = icon;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
