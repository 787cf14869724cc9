using System;

//Защищённый float: в памяти хранится не само значение, а его биты с ключом
public class SFloat
{
    private readonly int key;
    private int encrypted;

    public SFloat(float value)
    {
        key = UnityEngine.Random.Range(1, int.MaxValue);
        Value = value;
    }

    public float Value
    {
        get { return BitConverter.Int32BitsToSingle(encrypted ^ key); }
        set { encrypted = BitConverter.SingleToInt32Bits(value) ^ key; }
    }
}
