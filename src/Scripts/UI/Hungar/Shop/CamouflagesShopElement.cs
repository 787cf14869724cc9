/*
 * Drives one tile of the customisation shop: it shows either a camouflage or a decal and picks
 * lock, buy, install or no button from its requirement, equipped and bought state. Select previews
 * an item on the current tank, Install saves it into the tank's equipment, and Buy pays, records
 * the purchase and then installs. The static window field must be set before Select or Install
 * runs, because both read its Place and call back into it. Equipment slot 0 holds the camouflage,
 * slot 1 the head decal and slot 2 the side decal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

public class CamouflagesShopElement : MonoBehaviour
{
  [SerializeField]
  private RawImage image;
  [SerializeField]
  private GameObject lockShadow;
  [SerializeField]
  private Text lockText;
  [SerializeField]
  private Text lockText2;
  [SerializeField]
  private GameObject buyButton;
  [SerializeField]
  private GameObject installButton;
  [SerializeField]
  private Text buyPrice;
  [SerializeField]
  private Image buyIcon;
  [SerializeField]
  private Text title;
  [SerializeField]
  private GameObject bottomShadeow;

  /// <summary>
  /// This field is shared by every tile. The shop window assigns it in its Init.
  /// </summary>
  public static CamouflagesShopWindow window;

  /// <summary>
  /// After a Show call exactly one of these is non-null. Buy takes its price from the camouflage
  /// when one is set and otherwise from the decal.
  /// </summary>
  private Camouflage camouflage;
  private Decal decal;

  public void Show(Camouflage camouflage)
  {
    this.camouflage = camouflage;
    decal = null;
    Show(camouflage.Name, camouflage.Texture, camouflage.Requirement, camouflage.Price, 
      StaticData.PlayerParams.EquipedCards[0] == camouflage.ID, StaticData.BoughtCamouflages.Contains(camouflage.ID));
  }

  public void Show(Decal decal)
  {
    this.decal = decal;
    camouflage = null;
    var equiped = false;
    // A decal whose place is neither Head nor Side is never reported as equipped.
    switch (decal.Place)
    {
      case Decal.DecalPlace.Head:
        if (StaticData.PlayerParams.EquipedCards[1] == decal.ID)
          equiped = true;
        break;
      case Decal.DecalPlace.Side:
        if (StaticData.PlayerParams.EquipedCards[2] == decal.ID)
          equiped = true;
        break;
    }
    Show(decal.Name, decal.Texture, decal.Requirement, decal.Price, 
      equiped, StaticData.BoughtDecals.Contains(decal.ID));
  }

  private void Show(string titleText, Texture texture, RequirementType requirement, Price price, bool equiped, bool bought)
  {
    title.gameObject.SetActive(false);
    title.text = titleText;
    // With no texture the image is hidden, and ResizeImage returns early, so the previous scale
    // stays.
    image.gameObject.SetActive(texture != null);
    image.texture = texture;
    ResizeImage();
    gameObject.SetActive(true);

    // The lock state wins over the others: an unavailable item shows only the requirement text,
    // even when it is equipped or bought.
    if (!requirement.Avaible)
    {
      lockShadow.SetActive(true);
      buyButton.SetActive(false);
      installButton.SetActive(false);
      bottomShadeow.SetActive(false);
      lockText.text = Localizator.s("Request") + ":";
      lockText2.text = requirement.ToString();
      return;
    }
  
    lockShadow.SetActive(false);
    // An equipped item offers no action, so both buttons and the bottom shade are hidden.
    if (equiped)
    {
      buyButton.SetActive(false);
      installButton.SetActive(false);
      bottomShadeow.SetActive(false);
      return;
    }
    // A free item (price of zero or less) is treated like an owned one and offers install
    // directly.
    if (bought || price.Value <= 0)
    {
      buyButton.SetActive(false);
      installButton.SetActive(true);
      bottomShadeow.SetActive(true);
      return;
    }
    buyButton.SetActive(true);
    installButton.SetActive(false);
    bottomShadeow.SetActive(true);
    buyIcon.sprite = PlayerInfo.ParamIcon[price.Type];
    // The "F0" format prints the price without decimal places.
    buyPrice.text = price.Value.ToString("F0");
  }

  private void ResizeImage()
  {
    if (image.texture == null)
    {
      return;
    }

    RectTransform parentRect = image.transform.parent.GetComponent<RectTransform>();
    // Scales the image to keep its aspect inside the parent. For a 200x100 texture in a 100x100
    // parent, imageRatio is 0.5 and parentRatio is 1, so needScale is 0.5. Because imageRatio is
    // below 1, the scale becomes (1, 0.5, 1): full width at half height. A 100x200 texture gives
    // (0.5, 1, 1).
    float imageRatio = (float)image.texture.height/image.texture.width;
    float parentRatio = parentRect.sizeDelta.y/parentRect.sizeDelta.x;

    float needScale;
    if (parentRatio > imageRatio)
    {
      needScale = imageRatio/parentRatio;
    }
    else
    {
      needScale = parentRatio/imageRatio;
    }

    image.transform.localScale = imageRatio >= 1f ? new Vector3(needScale, 1f, 1f) : new Vector3(1f, needScale, 1f);
  }

  public void Select()
  {
    // When no tank exists yet, the tank screen is initialised so that CurrentTank can be filled.
    if (TankShopWindow.CurrentTank == null) //for editor debugging only
    {
      ScreenController.Init<TankShopWindow>();
    }
    var tank = TankShopWindow.CurrentTank;

    if (tank == null)
    {
      return;
    }
    // Copies the equipped slots into a three-slot preview, padding with 0 when the list is
    // shorter. Only the slot this tile covers is then overwritten.
    var equip = new[]{0, 0, 0};
    for (var i = 0; i < StaticData.PlayerParams.EquipedCards.Count && i < equip.Length; i++)
    {
      equip[i] = StaticData.PlayerParams.EquipedCards[i];
    }
    bool bought = false;
    switch (window.Place)
    {
      case CamouflagesShopWindow.PlaceType.Camouflage:
        bought = StaticData.BoughtCamouflages.Contains(camouflage.ID);
        equip[0] = camouflage.ID;
        break;
      case CamouflagesShopWindow.PlaceType.Decal:
        bought = StaticData.BoughtDecals.Contains(decal.ID);
        switch (decal.Place)
        {
          case Decal.DecalPlace.Head:
            equip[1] = decal.ID;
            break;
          case Decal.DecalPlace.Side:
            equip[2] = decal.ID;
            break;
        }
        break;
    }

    // An owned item is installed at once. An unowned one is only previewed on the tank, and the
    // saved equipment stays unchanged.
    if (bought)
    {
      Install();
      return;
    }

    tank.Refresh(equip);
    window.SelectElement(this);

  }

  public void Install()
  {
    switch (window.Place)
    {
      case CamouflagesShopWindow.PlaceType.Camouflage:
        // The current tank's equipment array is written first. EquipedCards is then rebuilt from
        // that array so the two agree.
        StaticData.TanksEquipment[StaticData.PlayerParams.TankID][0] = camouflage.ID;
        break;
      case CamouflagesShopWindow.PlaceType.Decal:
        switch (decal.Place)
        {
          case Decal.DecalPlace.Head:
            StaticData.TanksEquipment[StaticData.PlayerParams.TankID][1] = decal.ID;
            break;
          case Decal.DecalPlace.Side:
            StaticData.TanksEquipment[StaticData.PlayerParams.TankID][2] = decal.ID;
            break;
        }
        break;
    }
    StaticData.PlayerParams.EquipedCards = StaticData.TanksEquipment[StaticData.PlayerParams.TankID].ToList();

    TankShopWindow.CurrentTank.Refresh(StaticData.TanksEquipment[StaticData.PlayerParams.TankID]);
    window.SelectElement(this);
    window.Refresh();
  }

  public void Buy()
  {
    var price = camouflage != null ? camouflage.Price : decal.Price;

    // When funds are short, a popup is shown and the click sound plays, and nothing is deducted or
    // recorded.
    if (!PlayerInfo.Check(price))
    {
      PopupWindow.Show(Localizator.s("no_money"), Localizator.s("no_money_message"));
      SoundManager.PlayClick();
      return;
    }
    // The cost is charged by adding the negated price. The Contains checks keep the bought lists
    // free of duplicates.
    PlayerInfo.Add(-price);

    if (camouflage != null)
    {
      if (!StaticData.BoughtCamouflages.Contains(camouflage.ID))
      {
        StaticData.BoughtCamouflages.Add(camouflage.ID);
      }
    }
    else
    {
      if (!StaticData.BoughtDecals.Contains(decal.ID))
      {
        StaticData.BoughtDecals.Add(decal.ID);
      }
    }

    // The purchase is saved before Install changes the equipment.
    StaticData.Save();

    Install();

      // The analytics event is sent after the install and carries the item ID and price, plus the
      // place for decals.
      if (camouflage!=null) {
        Amplitude.Instance.logEvent("camouflage_buy", new Dictionary<string, object>() {
          { "camouflage_id", camouflage.ID },
          { "camouflage_price", camouflage.Price.Value }
        });
      } else {
        Amplitude.Instance.logEvent("decal_buy", new Dictionary<string, object>() {
          { "decal_id", decal.ID },
          { "decal_price", decal.Price.Value },
          { "decal_place", decal.Place.ToString() }
        });
      }
    
  }

  public void Hide()
  {
    gameObject.SetActive(false);
  }
}
