using UnityEngine;
using Dordevel.UI;

//Окно танка в ангаре: CurrentTank - танк ангара, на котором показывается скин
public class TankShopWindow : AbstractScreen
{
  [SerializeField]
  private TankSkinController tank;

  public static TankSkinController CurrentTank { get; private set; }

  public override void Init()
  {
    // Static so CamouflagesShopWindow can refresh this tank's skin when it hides.
    CurrentTank = tank;
    tank.Init(StaticData.TanksEquipment[StaticData.PlayerParams.TankID]);
    base.Init();
  }
}
