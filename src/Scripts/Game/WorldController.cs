using UnityEngine;

//Мир сцены: свет
public class WorldController : MonoBehaviour
{
    public Light Light;

    public static Light WorldLight { get; private set; }

    void Awake()
    {
        WorldLight = Light;
    }
}
