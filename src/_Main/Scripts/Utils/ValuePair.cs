/*
 * Serializable holders of a key with one or two values, kept in public fields that stay writable
 * after construction.
 */
using System;

[Serializable]
public class ValuePair<TKey, TValue>
{
    public TKey Key;
    public TValue Value;

    public ValuePair(TKey key, TValue value)
    {
        Key = key;
        Value = value;
    }
}

[Serializable]
public class ValueTriple<TKey, TValue, TSecondValue>
{
    public TKey Key;
    public TValue Value;
    public TSecondValue SecondValue;

    public ValueTriple(TKey key, TValue value, TSecondValue secondValue)
    {
        Key = key;
        Value = value;
        SecondValue = secondValue;
    }
}
