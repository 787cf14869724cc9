using System.Linq;

public static class Utils
{
    //Сила танка с уровнями технологий: 5 за уровень, по шкале TankParamsList.GetMaxTankStrenght
    public static float CalcTankStrenght(int tankId, int[] technologies)
    {
        return TankParamsList.GetTank(tankId).Strenght + (float)technologies.Average() * 5;
    }
}
