// The hangar's tutorial objects: the tutorial container (messages, hand, waves, get-tank panel), the dragged-card hand,
// the graphics optimizer, and TutorialSteps: buttons for the calls of the hangar tutorial script that is not in the sources.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class HangarScene
{
    /// <summary>
    /// Builds the tutorial container, a hand message under its own WindowController, and the
    /// graphics optimizer. A TutorialSteps group of buttons then calls each of them.
    /// </summary>
    static partial void BuildTutorials(Transform canvas)
    {
        // Every part of the container is assigned before container.Init() is called.
        var container = Ui.Add<HungarTutorialContainer>("HungarTutorialContainer", canvas);
        // Only TutorialMessage is built with texts; Hand and QuadWave are bare Image messages.
        container.TutorialMessage = TutorialMessageObject("TutorialMessage", container.transform, true);
        container.Hand = TutorialMessageObject("Hand", container.transform, false);
        container.QuadWave = TutorialMessageObject("QuadWave", container.transform, false);
        container.LineWave = Ui.Object("LineWave", container.transform, typeof(Image));
        // The get-tank popup holds a Class animator and a Bought popup, each with fixed text, and
        // passes them in as tankClass and tankBought.
        var getTank = Ui.Object("TutorialGetTank", container.transform, typeof(BasePopup), typeof(TutorialGetTank)).GetComponent<TutorialGetTank>();
        var tankClass = Ui.Add<ElementAnimator>("Class", getTank.transform);
        Ui.Text("Text", tankClass.transform, "A new tank for your class");
        var tankBought = Ui.Add<BasePopup>("Bought", getTank.transform);
        Ui.Text("Text", tankBought.transform, "The tank is yours!");
        Ui.Serialized(getTank, "tankIcon", Ui.Add<Image>("TankIcon", getTank.transform));
        Ui.Serialized(getTank, "tankName", Ui.Text("TankName", getTank.transform, ""));
        Ui.Serialized(getTank, "tankClass", tankClass);
        Ui.Serialized(getTank, "tankBought", tankBought);
        Ui.Button("NextButton", getTank.transform, "Next", getTank.NextStep);
        container.TutorialGetTank = getTank;
        container.Init();

        // A separate WindowController holds only the hand message; its windows array is set before
        // Init.
        var windows = Ui.Add<WindowController>("TutorialWindows", canvas);
        var hand = Ui.Object("TutorialHandMessage", windows.transform, typeof(ElementAnimator), typeof(TutorialHandMessage)).GetComponent<TutorialHandMessage>();
        // The hand message fades on both show and hide (Alpha).
        hand.GetComponent<ElementAnimator>().ShowType = hand.GetComponent<ElementAnimator>().HideType = ElementAnimator.HideSideType.Alpha;
        hand.Hand = Ui.Object("Hand", hand.transform, typeof(Image));
        hand.Card = Ui.Object("Card", hand.transform, typeof(Image));
        windows.windows = new Window[] { hand };
        windows.Init();

        // The optimizer scales in and out. Init and then InstantHide make it start hidden until
        // the Graphics button shows it.
        var optimize = Ui.Add<TutorialGraphicsOptimize>("TutorialGraphicsOptimize", canvas);
        optimize.ShowType = optimize.HideType = ElementAnimator.HideSideType.Scale;
        optimize.MessageText = Ui.Text("MessageText", optimize.transform, "");
        optimize.Dots = Ui.Text("Dots", optimize.transform, "");
        optimize.CloseButton = Ui.Button("CloseButton", optimize.transform, "Close", optimize.Hide);
        optimize.ActionButton = Ui.Object("ActionButton", optimize.transform, typeof(Image)).AddComponent<AnimatedButton>();
        Ui.Text("Text", optimize.ActionButton.transform, "Optimize");
        // OnClick gets a new UnityEvent before Action is added as its listener.
        optimize.ActionButton.OnClick = new UnityEvent();
        optimize.ActionButton.OnClick.AddListener(optimize.Action);
        optimize.Init();
        optimize.InstantHide();

        var steps = Ui.Object("TutorialSteps", canvas).transform;
        Ui.Button("Message", steps, null, () => container.TutorialMessage.Show("Welcome to the hangar!", "Tap the tank to look at it", 3f));
        Ui.Button("Hand", steps, null, () => hand.Show(new Vector3(200, 100, 0), new Vector3(640, 360, 0)));
        Ui.Button("GetTank", steps, null, () =>
        {
            // Looks up the player's current TankID and shows that tank's icon and name.
            var tank = TankParamsList.GetTank(StaticData.PlayerParams.TankID);
            getTank.Show(tank.Icon, tank.Name);
        });
        Ui.Button("Graphics", steps, null, optimize.Show);
    }

    /// <summary>
    /// Makes an Image object with a TutorialMessage that scales on show and hide. Only when texts
    /// is true are MessageText and SecondText created; with false they are left unset.
    /// </summary>
    private static TutorialMessage TutorialMessageObject(string name, Transform parent, bool texts)
    {
        var message = Ui.Object(name, parent, typeof(Image), typeof(TutorialMessage)).GetComponent<TutorialMessage>();
        message.ShowType = message.HideType = ElementAnimator.HideSideType.Scale;
        if (texts)
        {
            message.MessageText = Ui.Text("MessageText", message.transform, "");
            message.SecondText = Ui.Text("SecondText", message.transform, "");
        }
        return message;
    }

}
