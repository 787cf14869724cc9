/*
 * Tests ElementAnimator by building a 200 by 100 panel on a canvas at anchored position (10, 20),
 * choosing its show and hide kinds, and stepping the engine with EngineLoop.Run so that position,
 * scale, alpha, active state and callbacks can be checked between frames. Make calls Init before
 * InstantHide, so every case starts from the hidden pose rather than the shown one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AnimatorTests
{
    /// <summary>
    /// Builds a fresh canvas and animator for each call, so callbacks and positions never carry
    /// over between cases; wait is passed straight to Init and decides whether a hide callback is
    /// held until the animation ends.
    /// </summary>
    private static ElementAnimator Make(ElementAnimator.HideSideType type, bool elastic = false, bool showFromHide = false, bool wait = false)
    {
        var canvas = Ui.Canvas("Canvas");
        var animator = Ui.Add<ElementAnimator>("Panel", canvas);
        ((RectTransform)animator.transform).sizeDelta = new Vector2(200, 100);
        ((RectTransform)animator.transform).anchoredPosition = new Vector2(10, 20);
        // The chained assignment gives show and hide the same kind unless showFromHide overrides
        // the hide kind below.
        animator.ShowType = animator.HideType = type;
        animator.Elastic = elastic;
        animator.ShowFromHide = showFromHide;
        // With showFromHide the panel leaves to the right whatever side it enters from, which is
        // what the ShowFromHide case relies on.
        if (showFromHide) animator.HideType = ElementAnimator.HideSideType.MoveRight;
        animator.Init(wait);
        animator.InstantHide();
        return animator;
    }

    /// <summary>
    /// Hidden positions keep the other coordinate at its shown value: left is minus the panel width
    /// (-200) and bottom minus its height (-100), while top and right sit past the far edges.
    /// </summary>
    [Theory]
    [InlineData(ElementAnimator.HideSideType.MoveTop, 10f, 820f)]
    [InlineData(ElementAnimator.HideSideType.MoveBottom, 10f, -100f)]
    [InlineData(ElementAnimator.HideSideType.MoveLeft, -200f, 20f)]
    [InlineData(ElementAnimator.HideSideType.MoveRight, 1480f, 20f)]
    public void MovesInFromItsSideAndBackOut(ElementAnimator.HideSideType type, float hiddenX, float hiddenY)
    {
        // Both easing styles must reach the same end points, so only the path in between may
        // differ.
        foreach (var elastic in new[] { false, true })
        {
            var animator = Make(type, elastic);
            var rect = (RectTransform)animator.transform;
            Assert.Equal(new Vector3(hiddenX, hiddenY, 0), rect.localPosition);
            int shown = 0, hidden = 0;
            animator.OnShow = () => shown++;
            animator.OnHide = () => hidden++;
            animator.Show();
            EngineLoop.Run(0.2f);
            // At 0.2 s the panel must still be travelling, which proves the show is animated
            // rather than instant.
            Assert.NotEqual(new Vector3(10, 20, 0), rect.localPosition);
            EngineLoop.Run(1.5f);
            Assert.Equal(new Vector3(10, 20, 0), rect.localPosition);
            animator.Hide();
            EngineLoop.Run(1.5f);
            // A finished hide both deactivates the object and parks it at the hidden position, so
            // the next Show starts from there.
            Assert.False(animator.gameObject.activeSelf);
            Assert.Equal(new Vector3(hiddenX, hiddenY, 0), rect.localPosition);
            // Each callback fires once per show and hide, not once per frame.
            Assert.Equal((1, 1), (shown, hidden));
        }
    }

    /// <summary>
    /// Scale goes from zero to one and back, Alpha drives a CanvasGroup from 0 to 1, and None
    /// switches the active state at once with no frames run.
    /// </summary>
    [Fact]
    public void ScaleAlphaAndNoneEndShownAndHidden()
    {
        var scale = Make(ElementAnimator.HideSideType.Scale, true);
        Assert.Equal(Vector3.zero, scale.transform.localScale);
        scale.Show();
        EngineLoop.Run(1.5f);
        Assert.Equal(Vector3.one, scale.transform.localScale);
        scale.Hide();
        EngineLoop.Run(1f);
        Assert.Equal(Vector3.zero, scale.transform.localScale);

        var alpha = Make(ElementAnimator.HideSideType.Alpha);
        var group = alpha.GetComponent<CanvasGroup>();
        Assert.Equal(0f, group.alpha);
        alpha.Show();
        EngineLoop.Run(0.25f);
        // A quarter second in, the fade is part way, between 0.3 and 0.7, rather than still at 0
        // or already at 1.
        Assert.InRange(group.alpha, 0.3f, 0.7f);
        EngineLoop.Run(1f);
        Assert.Equal(1f, group.alpha);

        var none = Make(ElementAnimator.HideSideType.None);
        none.Show();
        Assert.True(none.gameObject.activeSelf);
        none.Hide();
        Assert.False(none.gameObject.activeSelf);
    }

    [Fact]
    public void HideTakesTheHideTimeAndAShowOfAnotherKindDoesNotUndoIt()
    {
        // With HideTime at 0.1 s, a hide ends within 0.2 s of frames, well before a default-length
        // hide would.
        var move = Make(ElementAnimator.HideSideType.MoveTop);
        move.HideTime = 0.1f;
        move.Show();
        EngineLoop.Run(1f);
        move.Hide();
        EngineLoop.Run(0.2f);
        Assert.False(move.gameObject.activeSelf);

        // Built without Make so the show kind (Scale) and hide kind (Alpha) differ; hiding 0.2 s
        // into the unfinished scale-in must still end inactive.
        var canvas = Ui.Canvas("Canvas");
        var scale = Ui.Add<ElementAnimator>("Panel", canvas);
        scale.ShowType = ElementAnimator.HideSideType.Scale;
        scale.HideType = ElementAnimator.HideSideType.Alpha;
        scale.Init(false);
        scale.InstantHide();
        scale.Show();
        EngineLoop.Run(0.2f);
        scale.Hide();
        EngineLoop.Run(1f);
        Assert.False(scale.gameObject.activeSelf);
    }

    [Fact]
    public void ShowFromHideComesBackFromWhereItLeft()
    {
        // Make forces the hide kind to MoveRight, so after one cycle the panel is parked on the
        // right.
        var animator = Make(ElementAnimator.HideSideType.MoveLeft, false, true);
        animator.Show();
        EngineLoop.Run(1f);
        animator.Hide();
        EngineLoop.Run(1f);
        animator.Show();
        EngineLoop.Run(0.25f);
        // A quarter second into the second show, x is still above the shown 10, so the panel is
        // coming back from the right where it left rather than from the left side.
        Assert.True(animator.transform.localPosition.x > 10f);
    }

    [Fact]
    public void NextScreenWaitsForTheHideOnlyWithShowNextAfterAnimation()
    {
        foreach (var wait in new[] { false, true })
        {
            // wait false runs the next-screen callback as soon as Hide is called; wait true holds
            // it until the hide animation ends; after 1 s both have run.
            var animator = Make(ElementAnimator.HideSideType.MoveTop, false, false, wait);
            animator.Show();
            EngineLoop.Run(1f);
            bool next = false;
            animator.Hide(() => next = true);
            Assert.Equal(!wait, next);
            EngineLoop.Run(1f);
            Assert.True(next);
        }
    }
}
