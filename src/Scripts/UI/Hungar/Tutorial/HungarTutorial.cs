using UnityEngine;

//Обучение в ангаре: пройденный шаг хранится в PlayerPrefs
public static class HungarTutorial
{
    public static int GetStep()
    {
        return PlayerPrefs.GetInt("HungarTutorialStep");
    }
}
