/*
 * Runs the example scenes in a child process and checks navigation by the titles listed in each
 * screen dump. Titles keeps only Canvas lines carrying a "/Title " element and takes their quoted
 * text, so each dump contributes the titles visible at that moment in order. "Super button"
 * appears wherever the main menu is shown.
 */
using System.Linq;
using Xunit;

public class ScreenTests
{
    private const string Example = "open MainMenuScreen ExampleScene; wait 1; ";

    private static string[] Titles(string output)
    {
        return output.Split('\n').Where(l => l.StartsWith("Canvas/") && l.Contains("/Title "))
            .Select(l => l.Substring(l.IndexOf('"')).Trim('"')).ToArray();
    }

    [Fact]
    public void NavigatesForwardAcrossScenesAndBackStepByStep()
    {
        var output = HostRun.Run(Example + "click Canvas/MainMenuScreen/NextButton; wait 1; click Canvas/SecondScreen/NextButton; wait 1; " +
            "click Canvas/ThirdScreen/NextButton; wait 1; screen; " +
            "click Canvas/ForthScreen/BackButton; wait 1; screen; click Canvas/ThirdScreen/BackButton; wait 1.5; screen; " +
            "click Canvas/SecondScreen/BackButton; wait 1.5; screen");
        Assert.Contains("ForthScreen says: This is argument!", output);
        // Four dumps taken while stepping back from the fourth screen give one title each, ending
        // with the main menu's two.
        Assert.Equal(new[] { "Forth screen", "Third screen", "Second screen", "Main menu", "Super button" },
            Titles(output));
        // Next on the fourth screen jumps straight back to the main menu.
        Assert.Equal(new[] { "Main menu", "Super button" },
            Titles(HostRun.Run(Example + "click Canvas/MainMenuScreen/NextButton; wait 1; click Canvas/SecondScreen/NextButton; wait 1; " +
                "click Canvas/ThirdScreen/NextButton; wait 1; click Canvas/ForthScreen/NextButton; wait 1; screen")));
    }

    [Fact]
    public void PopupOpensOverMainMenuClosesAndGoesNext()
    {
        Assert.Equal(new[] { "Main menu", "Popup", "Super button" }, Titles(HostRun.Run(Example + "click Canvas/MainMenuScreen/PopupButton; wait 1; screen")));
        Assert.Equal(new[] { "Main menu", "Super button" },
            Titles(HostRun.Run(Example + "click Canvas/MainMenuScreen/PopupButton; wait 1; click Canvas/PopupExample/CloseButton; wait 1; screen")));
        // Next on the popup opens the second screen, the only dump. The last back quits, so the
        // output ends with Application.Quit.
        var output = HostRun.Run(Example + "click Canvas/MainMenuScreen/PopupButton; wait 1; click Canvas/PopupExample/NextButton; wait 1.5; screen; back; wait 1.5; back");
        Assert.Equal(new[] { "Second screen" }, Titles(output));
        Assert.EndsWith("Application.Quit\n", output);
    }
}
