//Обучение на полигоне: идёт ли оно сейчас
public static class PolygonTutorial
{
    public static bool isActive { get; private set; }
}
