using UnityEngine;

//Общие объекты сцены боя
public static class StaticController
{
    public static Camera Camera { get { return Camera.main; } }
}
