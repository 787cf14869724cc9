using UnityEngine;

//Модель оружия на танке: точка выстрела
public class WeaponObject : MonoBehaviour
{
    public Transform FirePoint;
}
