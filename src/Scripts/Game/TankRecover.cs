/*
 * Puts a rigidbody that fell below FallHeight back at its start position, stops it, and resets the
 * move joystick. Update does nothing until Init has set the rigidbody.
 */
using UnityEngine;

//Восстановление танка: упавший с карты танк возвращается на точку старта
public class TankRecover : MonoBehaviour
{
    public float FallHeight = -10f;

    private Rigidbody _rigidbody;
    private PersMove _moveControl;
    private Vector3 _startPosition;

    public void Init(Rigidbody rigidbody, PersMove moveControl, Vector3 startPosition, TankCameraControll cameraControll)
    {
        _rigidbody = rigidbody;
        _moveControl = moveControl;
        _startPosition = startPosition;
    }

    void Update()
    {
        if (_rigidbody == null || _rigidbody.transform.position.y > FallHeight)
            return;
        _rigidbody.transform.position = _startPosition;
        _rigidbody.velocity = Vector3.zero;
        _moveControl.Reset();
    }
}
