/*
 * Places the fight camera at a fixed world-space offset from the tank in each LateUpdate, after
 * movement, without rotating the offset; for example, a tank at (3,0,7) puts the camera at
 * (3,5,-3). Init resets zoom to 1 and reports sniper mode off.
 */
using System;
using UnityEngine;

//Камера боя: следует за танком игрока
public class TankCameraControll : MonoBehaviour
{
    public Vector3 Offset = new Vector3(0, 5, -10);

    public Transform CameraTransform { get; private set; }
    public float CameraZoom { get; private set; }

    private TankController _tank;

    public void Init(TankController tank, AutoTargetController autoTarget, Transform cameraTransform, Action<bool> onSniperState)
    {
        _tank = tank;
        CameraTransform = cameraTransform;
        CameraZoom = 1f;
        onSniperState(false);
    }

    //Разворачивает камеру по направлению танка при нажатии кнопки выстрела
    public void CorrectCameraByShootingButton()
    {
        CameraTransform.forward = _tank.transform.forward;
    }

    void LateUpdate()
    {
        if (_tank != null)
            CameraTransform.position = _tank.transform.position + Offset;
    }
}
