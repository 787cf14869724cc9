using UnityEngine;

//Автонаведение: цель ищется от трансформа прицеливания (камеры)
public class AutoTargetController : MonoBehaviour
{
    private Transform _targettingTransform;
    private MapActiveObject _target;

    public void SetTargettingTransform(Transform t)
    {
        _targettingTransform = t;
    }

    public void ResetTarget()
    {
        _target = null;
    }
}
