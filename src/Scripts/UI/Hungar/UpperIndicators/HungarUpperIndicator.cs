/*
 * Shows a number rounded to whole units in a Text (F0 turns 12.6 into "13"). It uses CurrentValue
 * at Start and whatever value a subclass later passes to Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

//Индикатор верхней панели: значение параметра игрока
public class HungarUpperIndicator : MonoBehaviour
{
    public Text Value;
    public float CurrentValue;

    protected virtual void Start()
    {
        Value.text = CurrentValue.ToString("F0");
    }

    protected void Refresh(PlayerInfo.Param type, float value)
    {
        CurrentValue = value;
        Value.text = value.ToString("F0");
    }
}
