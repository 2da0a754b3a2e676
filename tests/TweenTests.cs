/*
 * Tests for the tween engine. Each test clears it with Reset, attaches named tweens to a new
 * GameObject, and then drives time by hand in fixed 1/60 s frames. Callbacks record their steps
 * and completions in local lists or counters.
 */
using System.Collections.Generic;
using Tweens;
using UnityEngine;
using Xunit;

public class TweenTests
{
    static GameObject Boot()
    {
        Engine.Reset();
        return new GameObject("tweened");
    }

    static void Frames(int count)
    {
        // 30 frames make half a second, which outlasts every finite tween used here.
        for (int i = 0; i < count; i++)
            Engine.Frame(1f / 60f);
    }

    [Fact]
    public void EasedStepsReachTheEndAndComplete()
    {
        var go = Boot();
        var steps = new List<float>();
        int completed = 0;
        go.AddTween("move", true, false, 0.2f, TweenEasing.EaseOutCubic, (delta, spent) => steps.Add(delta), () => completed++);
        // 0.2 s at 1/60 s per frame lasts 12 frames. The remaining 18 frames check that nothing
        // runs after completion.
        Frames(30);
        Assert.True(steps.Count > 5);
        // 1/12 is one frame's linear share of 12 frames, so the eased second step must be ahead of
        // it but still short of the end.
        Assert.True(steps[1] > 1f / 12f && steps[1] < 1f);
        Assert.Equal(1f, steps[steps.Count - 1]);
        Assert.Equal(1, completed);
        Assert.True(go.GetTween("move") == null);
    }

    [Fact]
    public void QueuedTweenStartsAfterTheRunningOne()
    {
        var go = Boot();
        var order = new List<string>();
        go.AddTween("fade", true, false, 0.1f, TweenEasing.Linear, null, () => order.Add("first"));
        // This call reuses the name "fade" but sets the second flag. It must wait until "first"
        // completes instead of replacing it.
        go.AddTween("fade", true, true, 0.1f, TweenEasing.Linear, (delta, spent) => order.Add("second step"), () => order.Add("second"));
        Frames(30);
        Assert.Equal("first", order[0]);
        Assert.Equal("second", order[order.Count - 1]);
    }

    [Fact]
    public void LoopedTweenRestarts()
    {
        var go = Boot();
        int cycles = 0;
        go.AddLoopTween("pulse", true, false, 0.05f, TweenEasing.EaseInOutQuad, null, () => cycles++);
        Frames(30);
        // A 0.05 s cycle lasts 3 frames, so 30 frames allow up to 10 cycles; the test asks for at
        // least 3.
        Assert.True(cycles >= 3);
        Assert.True(go.GetTween("pulse") != null);
    }

    [Fact]
    public void StoppedTweenIsRemovedAtFrameEnd()
    {
        var go = Boot();
        go.AddTween("wait", true, false, 10f);
        Frames(1);
        go.StopTween("wait");
        // Stopping only marks the tween; it stays visible until the current frame ends.
        Assert.True(go.GetTween("wait") != null);
        Frames(1);
        Assert.True(go.GetTween("wait") == null);
    }
}
