/*
 * Collects the T components on the transform and its descendants, including inactive ones when
 * asked, into a new list.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    public static List<T> GetListOf<T>(this Transform transform, bool includeInactive)
    {
        return new List<T>(transform.GetComponentsInChildren<T>(includeInactive));
    }
}
