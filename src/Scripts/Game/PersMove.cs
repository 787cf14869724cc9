using UnityEngine;

//Джойстик движения: направление от -1 до 1 по осям
public class PersMove : MonoBehaviour
{
    public Vector2 Direction { get; private set; }

    public void Reset()
    {
        Direction = Vector2.zero;
    }
}
