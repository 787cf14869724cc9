/*
 * Runs the shop screen that lists either camouflages or decals, with one tab per place type. Init
 * takes the first element under elementsParent as the template, registers itself as the shared
 * window for elements, and collects the tab buttons. Each Refresh fills elements in SortOrder for
 * the current Place, reusing existing ones and cloning the template when more are needed. It then
 * hides leftover elements, moves the selector to the equipped item and disables the current tab.
 * Hiding the screen restores the camera and reapplies the saved equipment.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

public class CamouflagesShopWindow : AbstractScreen
{
  public enum PlaceType
  {
    Camouflage,
    Decal
  }

  [SerializeField]
  private Transform elementsParent;
  [SerializeField]
  private Transform elementSelector;
  [SerializeField]
  private Transform elementSelector2;
  [SerializeField]
  private Transform tabsParent;

  private List<CamouflagesShopElement> elements;
  public PlaceType Place;
  private AnimatedButton[] tabs;


  public override void Init()
  {
    HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Top);
    elements = new List<CamouflagesShopElement>();
    CamouflagesShopElement first = elementsParent.GetComponentInChildren<CamouflagesShopElement>();
    elements.Add(first);
    CamouflagesShopElement.window = this;
    tabs = tabsParent.GetComponentsInChildren<AnimatedButton>();
    base.Init();
  }

  public override void Show(object[] args = null)
  {
    Refresh();
    base.Show(args);
  }

  private void RefreshTabs()
  {
    for (int i = 0; i < tabs.Length; i++)
    {
      // The tab index matches the PlaceType value, 0 for camouflage and 1 for decal. The active
      // tab is made non-interactable, which also gives it the button's disable colour.
      tabs[i].interactable = i != (int)Place;
    }
  }

  //Типа окно превращается в другое какое-нибудь
  public void Show(PlaceType place)
  {
    Place = place;
    Refresh();
  }

  public void Show(int placeIndex)
  {
    // The index is cast straight to PlaceType, with 0 for camouflage and 1 for decal.
    Place = (PlaceType) placeIndex;
    Refresh();
  }

  public void Refresh()
  {
    switch (Place)
    {
      case PlaceType.Camouflage:
        ShowCamouflage();
        break;
      case PlaceType.Decal:
        ShowDecals();
        break;
    }
    RefreshTabs();
  }

  private void ShowCamouflage()
  {
    var list = CamouflageList.Camouflages.Values.OrderBy(x => x.SortOrder).ToArray();
    int k = 0;
    for (int i = 0; i < list.Length; i++)
    {
      var element = GetElement(k++);
      element.Show(list[i]);
      if (StaticData.PlayerParams.EquipedCards[0] == list[i].ID)
      {
        SelectElement(element);
      }
    }
    while(k < elements.Count)
      elements[k++].Hide();
  }

  private void ShowDecals()
  {
    var list = DecalsList.Decals.Values.OrderBy(x => x.SortOrder).ToArray();
    int k = 0;
    CamouflagesShopElement el = null;
    var cardIndex = 0; 
    for (int i = 0; i < list.Length; i++)
    {
      // Head decals are checked against equipment slot 1, and every other place against slot 2.
      if (list[i].Place == Decal.DecalPlace.Head)
        cardIndex = 1;
      else
        cardIndex = 2;
      var element = GetElement(k++);
      element.Show(list[i]);
      if (StaticData.PlayerParams.EquipedCards[cardIndex] == list[i].ID)
      {
        // Only one selector exists, so when several decals are equipped the last one in sort order
        // gets it.
        el = element;
      }
    }
    // When no decal is equipped the selector is hidden. The camouflage path does not do this.
    if(el != null)
    SelectElement(el);
    else
    elementSelector.gameObject.SetActive(false);

    // Elements left over from a longer list are hidden but kept for reuse.
    while (k < elements.Count)
      elements[k++].Hide();
  }

  public void SelectElement(CamouflagesShopElement element)
  {
    elementSelector.parent = element.transform;
    elementSelector.transform.localPosition = Vector3.zero;
    elementSelector.gameObject.SetActive(true);
  }


  private CamouflagesShopElement GetElement(int index)
  {
    if (elements.Count > index)
    {
      return elements[index];
    }
    // While the selector is a child of the template, Instantiate would copy it too. It is
    // therefore moved to the template's parent for the clone and then put back.
    bool isFirst = elementSelector.parent == elements[0].transform;
    if (isFirst)
    {
      elementSelector.parent = elements[0].transform.parent;
    }
    CamouflagesShopElement el = Instantiate(elements[0], elementsParent);
    elements.Add(el);
    if (isFirst)
    {
      elementSelector.parent = elements[0].transform;
    }
    return el;
  }


  public override void Hide(System.Action onHideCallback)
  {
    HungarCamera.MovePositionStatic(HungarCamera.CameraPositionType.Center);
    // Reapplying the saved equipment drops any unbought preview made through Select.
    TankShopWindow.CurrentTank.Refresh(StaticData.TanksEquipment[StaticData.PlayerParams.TankID]);
    base.Hide(onHideCallback);
  }
}
