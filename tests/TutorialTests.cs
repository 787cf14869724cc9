/*
 * Tests the tutorial widgets of the hangar and battle scenes by triggering each step through
 * buttons under Canvas/TutorialSteps. The tests then step the engine loop by set amounts and check
 * what is visible at each moment. The constructor gives every test a fresh data directory and a
 * 30-frames-per-second loop before starting the host. Get searches inactive objects too, because
 * the tutorial parts start hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Q = QualityWindow.QualityField.QualityType;

public class TutorialTests
{
    public TutorialTests()
    {
        Environment.SetEnvironmentVariable("TANKS_DATA_PATH", HostRun.NewDataPath());
        // At 1/30 s per frame, FPSChecker averages about 30, so the graphics step sees a good
        // frame rate until a test lowers it.
        EngineLoop.FrameTime = 1f / 30f;
        HostRun.Start();
    }

    private static T Get<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>(true);
    }

    private static void Click(string path)
    {
        Assert.Equal("", Host.Execute("click " + path));
    }

    [Fact]
    public void InitHidesEveryPartAndTheMessageShowsItsTextsThenHidesAfterItsTimer()
    {
        var container = Get<HungarTutorialContainer>();
        Assert.All(new Component[] { container.TutorialMessage, container.Hand, container.QuadWave, container.LineWave.transform, container.TutorialGetTank },
            part => Assert.False(part.gameObject.activeSelf));
        Click("Canvas/TutorialSteps/Message");
        // The message appears within 2.8 seconds and is gone 0.8 seconds later.
        EngineLoop.Run(2.8f);
        Assert.True(container.TutorialMessage.gameObject.activeSelf);
        Assert.Equal(("Welcome to the hangar!", "Tap the tank to look at it"),
            (container.TutorialMessage.MessageText.text, container.TutorialMessage.SecondText.text));
        EngineLoop.Run(0.8f);
        Assert.False(container.TutorialMessage.gameObject.activeSelf);
    }

    [Fact]
    public void HandMovesFromOnePointToTheOtherCarryingTheCardThenHides()
    {
        var hand = Get<TutorialHandMessage>();
        Vector3 from = new Vector3(200, 100, 0), to = new Vector3(640, 360, 0);
        Click("Canvas/TutorialSteps/Hand");
        EngineLoop.Run(1.2f);
        // The hand waits at its start point for its first 1.2 seconds. The card only appears once
        // the hand starts moving.
        Assert.Equal(from, hand.Hand.transform.position);
        Assert.False(hand.Card.activeSelf);
        EngineLoop.Run(1f);
        Assert.True(hand.Card.activeSelf);
        Assert.InRange(hand.Card.transform.position.x, 250f, 600f);
        // While moving, the card stays exactly under the hand, somewhere between the two points.
        Assert.Equal(hand.Hand.transform.position, hand.Card.transform.position);
        EngineLoop.Run(1.5f);
        Assert.Equal((to, to), (hand.Hand.transform.position, hand.Card.transform.position));
        EngineLoop.Run(1.2f);
        // Once the hand hides, both the object and its Active flag are off.
        Assert.False(hand.gameObject.activeSelf || hand.Active);
    }

    [Fact]
    public void GetTankShowsTheTankThenTheBoughtPanelThenHidesAfterOnStartHide()
    {
        var getTank = Get<TutorialGetTank>();
        bool shownAtStartHide = false;
        // The callback records whether the panel was still visible when it ran, which shows that
        // OnStartHide fires before the hide starts.
        getTank.OnStartHide = () => shownAtStartHide = getTank.gameObject.activeSelf;
        Click("Canvas/TutorialSteps/GetTank");
        EngineLoop.Run(1f);
        var tank = TankParamsList.GetTank(StaticData.PlayerParams.TankID);
        Assert.Equal((tank.Icon, tank.Name), (getTank.transform.Find("TankIcon").GetComponent<Image>().sprite, getTank.transform.Find("TankName").GetComponent<Text>().text));
        var panels = getTank.transform.Find("Class").gameObject;
        var bought = getTank.transform.Find("Bought").gameObject;
        Assert.Equal((true, false), (panels.activeSelf, bought.activeSelf));
        Click("Canvas/HungarTutorialContainer/TutorialGetTank/NextButton");
        EngineLoop.Run(1.2f);
        // The first Next swaps the class panels for the bought panel and leaves the window open.
        Assert.Equal((false, true, true), (panels.activeSelf, bought.activeSelf, getTank.gameObject.activeSelf));
        Click("Canvas/HungarTutorialContainer/TutorialGetTank/NextButton");
        // The second Next calls OnStartHide at once, before any frame runs.
        Assert.True(shownAtStartHide);
        EngineLoop.Run(1f);
        Assert.False(getTank.gameObject.activeSelf);
    }

    [Fact]
    public void GraphicsOptimizeLowersQualityStepByStepWhileTheFrameRateIsLow()
    {
        var optimize = Get<TutorialGraphicsOptimize>();
        var fps = Get<FPSChecker>();
        EngineLoop.Run(1f);
        Assert.InRange(fps.AvgFPS, 29f, 31f);
        Click("Canvas/TutorialSteps/Graphics");
        EngineLoop.Run(0.1f);
        // At about 30 FPS the graphics step does nothing.
        Assert.False(optimize.gameObject.activeSelf);

        foreach (var (type, level) in new[] { (Q.QualityDistance, 3), (Q.TextureQuality, 3), (Q.ShadowDistance, 2), (Q.ShadowResolution, 2), (Q.Resolution, 2) })
            PlayerPrefs.SetInt("Quality_" + type, level);
        try
        {
            // The host's fps command changes the simulated frame rate. The finally block puts the
            // frame time back to 1/30 s.
            Assert.Equal("", Host.Execute("fps 20"));
            EngineLoop.Run(1f);
            Assert.InRange(fps.AvgFPS, 19f, 21f);
            Click("Canvas/TutorialSteps/Graphics");
            EngineLoop.Run(1f);
            Assert.Equal(Localizator.s("GraphicsOptimizeMessage"), optimize.MessageText.text);
            Click("Canvas/TutorialGraphicsOptimize/ActionButton");
            Assert.Equal((Localizator.s("optimizing"), true, false, false),
                (optimize.MessageText.text, optimize.Dots.gameObject.activeSelf, optimize.ActionButton.gameObject.activeSelf, optimize.CloseButton.gameObject.activeSelf));
            EngineLoop.Run(2.5f);
            // Levels are read in the enum's value order. One optimizing pass lowers some settings
            // and applies them to QualitySettings.
            Assert.Equal(new[] { 2, 2, 2, 1, 2 }, Array.ConvertAll((Q[])Enum.GetValues(typeof(Q)), t => PlayerPrefs.GetInt("Quality_" + t)));
            Assert.Equal((1.5f, 1, ShadowResolution.Medium), (QualitySettings.lodBias, QualitySettings.masterTextureLimit, QualitySettings.shadowResolution));
            Assert.Equal("", Host.Execute("fps 30"));
            EngineLoop.Run(2f);
            Assert.False(optimize.gameObject.activeSelf);
            // With the frame rate back at 30, the window closes and no further step is taken, so
            // the shadow distance stays at 2.
            Assert.Equal(2, PlayerPrefs.GetInt("Quality_ShadowDistance"));

            Assert.Equal("", Host.Execute("fps 20"));
            EngineLoop.Run(1f);
            Click("Canvas/TutorialSteps/Graphics");
            EngineLoop.Run(1f);
            Click("Canvas/TutorialGraphicsOptimize/ActionButton");
            EngineLoop.Run(12f);
            Assert.False(optimize.gameObject.activeSelf);
            // While the frame rate stays low, the optimizer keeps lowering settings until every
            // quality level reaches 0, then closes.
            Assert.All((Q[])Enum.GetValues(typeof(Q)), t => Assert.Equal(0, PlayerPrefs.GetInt("Quality_" + t)));
        }
        finally
        {
            EngineLoop.FrameTime = 1f / 30f;
        }
    }
    [Fact]
    public void ControlElementShowsTheChosenControlAndMovesItOntoTheRealOneThenHides()
    {
        Host.Execute("scene Battle");
        EngineLoop.Run(1f);
        var element = Get<TutorialControlElement>();
        // The real special-shot button is hidden while the tutorial copy is shown. When the copy
        // reaches the real button's position, the real button is shown again.
        var real = Get<FightUI.FightUI>().SpecialShot.gameObject;
        Click("Canvas/TutorialSteps/Fire");
        EngineLoop.Run(1f);
        Assert.Equal(("Tap here to fire", false, true, false, true, false),
            (element.Title.text, element.MoveControl.activeSelf, element.FireButton.activeSelf, element.SniperButton.activeSelf, element.LightAnimation.gameObject.activeSelf, real.activeSelf));
        Click("Canvas/TutorialControlElement/OkButton");
        EngineLoop.Run(0.7f);
        // 0.7 seconds after OK, the light is gone and the copy is still on its way.
        Assert.False(element.LightAnimation.gameObject.activeSelf || real.activeSelf);
        Assert.NotEqual(real.transform.position, element.FireButton.transform.position);
        EngineLoop.Run(1f);
        Assert.Equal(real.transform.position, element.FireButton.transform.position);
        Assert.True(real.activeSelf);
        EngineLoop.Run(0.7f);
        Assert.False(element.gameObject.activeSelf);
    }
}
