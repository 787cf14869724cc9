// The battle's tutorial objects: the control element (a message with a copy of each control that it moves onto the real
// one), and TutorialSteps: buttons for the calls of the battle tutorial script that is not in the sources, each hiding a
// real control of the FightUI and showing the element for it.
using UnityEngine;
using UnityEngine.UI;

public static partial class BattleScene
{
    static partial void BuildBattleTutorials(Transform canvas)
    {
        var element = Ui.Add<TutorialControlElement>("TutorialControlElement", canvas);
        element.ShowType = element.HideType = ElementAnimator.HideSideType.Scale;
        element.Title = Ui.Text("Title", element.transform, "");
        element.MoveControl = Ui.Object("MoveControl", element.transform, typeof(Image));
        element.FireButton = Ui.Object("FireButton", element.transform, typeof(Image));
        element.SniperButton = Ui.Object("SniperButton", element.transform, typeof(Image));
        foreach (var copy in new[] { element.MoveControl, element.FireButton, element.SniperButton })
            copy.transform.localPosition = new Vector3(0, -100, 0);
        element.LightAnimation = Ui.Object("Light", element.transform, typeof(Image), typeof(Animation)).GetComponent<Animation>();
        Ui.Button("OkButton", element.transform, "OK", element.PlayAnimation);
        element.Init(false);
        element.InstantHide();

        var fightUI = canvas.GetComponentInChildren<FightUI.FightUI>(true);
        var steps = Ui.Object("TutorialSteps", canvas).transform;
        TutorialStep(steps, "Move", element, "Drag here to drive", TutorialControlElement.ElementType.MoveControl, fightUI.MoveControlField);
        TutorialStep(steps, "Fire", element, "Tap here to fire", TutorialControlElement.ElementType.FireButton, fightUI.SpecialShot.transform);
        TutorialStep(steps, "Sniper", element, "Tap here to aim", TutorialControlElement.ElementType.SniperButton, fightUI.BinocularsButton.transform);
    }

    private static void TutorialStep(Transform steps, string name, TutorialControlElement element, string message,
        TutorialControlElement.ElementType type, Transform control)
    {
        Ui.Button(name, steps, null, () =>
        {
            control.gameObject.SetActive(false);
            element.Show(message, type, control);
        });
    }
}
