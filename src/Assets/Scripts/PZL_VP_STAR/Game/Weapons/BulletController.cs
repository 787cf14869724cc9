/*
 * Holds only the BulletsType enum, which names the bullet, shell and rocket kinds.
 */
using UnityEngine;

public class BulletController : MonoBehaviour
{
    public enum BulletsType
    {
        Bullet,
        Shell,
        Rocket
    }
}
