/*
 * Tracks score and experience for each fight participant in a dictionary keyed by map object. Init
 * must run first in each fight: it replaces the event, which drops old subscribers, and zeroes
 * both values for each listed object. AddValue raises the event only for the player's machine.
 */
using System.Collections.Generic;
using UnityEngine;

//Статистика дезматча: очки и опыт каждого участника боя
public static class DeathmatchStatistics
{
    public enum StatParamType
    {
        Score,
        Experience
    }

    public static Event<StatParamType, float> OnParamChanged;

    private static Dictionary<MapActiveObject, Dictionary<StatParamType, float>> _values;
    private static float _startTime;

    //list: игрок, затем дуэлянты
    public static void Init(MapActiveObject[] list, GameController controller)
    {
        OnParamChanged = new Event<StatParamType, float>();
        _values = new Dictionary<MapActiveObject, Dictionary<StatParamType, float>>();
        foreach (var target in list)
        {
            _values[target] = new Dictionary<StatParamType, float> { { StatParamType.Score, 0f }, { StatParamType.Experience, 0f } };
        }
        _startTime = Time.time;
    }

    public static float GetValue(MapActiveObject target, StatParamType type)
    {
        // Objects that were not passed to Init throw KeyNotFoundException here and in AddValue.
        return _values[target][type];
    }

    public static void AddValue(MapActiveObject target, StatParamType type, float value)
    {
        _values[target][type] += value;
        if (target == WorldController.PlayerMachine)
            OnParamChanged.Invoke(type, _values[target][type]);
    }

    //Очки игрока в секунду с начала боя
    public static float GetScoreToSecond()
    {
        float time = Time.time - _startTime;
        // For example, 30 points after 60 s gives 0.5, and zero elapsed time gives 0. This uses
        // scaled time, so a pause stops the clock.
        return time > 0f ? GetValue(WorldController.PlayerMachine, StatParamType.Score) / time : 0f;
    }

    public static void ShowInfo()
    {
        foreach (var pair in _values)
        {
            Debug.Log(pair.Key.name + ": score " + pair.Value[StatParamType.Score] + ", experience " + pair.Value[StatParamType.Experience]);
        }
    }
}
