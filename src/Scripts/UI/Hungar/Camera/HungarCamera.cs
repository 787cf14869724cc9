/*
 * Tweens this object's world position to a chosen transform over MoveTime seconds through one
 * static entry point. The instance set in the latest Awake serves every call, and calls made
 * before any Awake do nothing.
 */
using DG.Tweening;
using UnityEngine;

//Камера ангара: переезжает между заданными позициями
public class HungarCamera : MonoBehaviour
{
    public enum CameraPositionType
    {
        Center,
        Right,
        Top
    }

    //Позиции в порядке CameraPositionType
    public Transform[] Positions;
    public float MoveTime = 0.5f;

    private static HungarCamera instance;
    private Tween moveTween;

    void Awake()
    {
        instance = this;
    }

    public static void MovePositionStatic(CameraPositionType type)
    {
        if (instance == null)
            return;
        if (instance.moveTween != null)
            instance.moveTween.Kill();
        // The enum value is the array index, so Top needs Positions[2] and therefore at least
        // three entries.
        instance.moveTween = instance.transform.DOMove(instance.Positions[(int)type].position, instance.MoveTime);
    }
}
