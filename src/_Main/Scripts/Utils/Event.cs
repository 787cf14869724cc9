/*
 * Declares serializable UnityEvent subclasses with one or two arguments, which add no members.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class Event<T> : UnityEvent<T>
{
}

[Serializable]
public class Event<T1, T2> : UnityEvent<T1, T2>
{
}
