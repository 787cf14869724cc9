//Константы игры
public static class Constants
{
    //Опыт, нужный для перехода на уровень level с предыдущего
    public static float ExpToLevel(int level)
    {
        return 100f * (level - 1);
    }

    //Опыт всех уровней до level
    public static float AllExpToLevel(int level)
    {
        float exp = 0f;
        for (int i = 2; i <= level; i++)
            exp += ExpToLevel(i);
        return exp;
    }
}
