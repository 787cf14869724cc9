//Объект на карте (машина, цель миссии): активен, пока не уничтожен
public class MapActiveObject : DestroybleObject
{
    public bool isActive { get { return gameObject.activeInHierarchy; } }
}
