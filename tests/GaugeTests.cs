/*
 * Drives one gauge built from the scene's prefab through its three inputs: the level, the ready
 * flag and the action state. Frames are stepped with Play so that timed effects can be read back.
 * The test checks the bar's scale and colour as the level changes, the ready icon's visibility and
 * turn, and the action icon's blinking and hiding.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GaugeTests
{
    [Fact]
    public void TheGaugeShowsItsLevelItsReadyIconAndItsBlinkingActionIcon()
    {
        GameEngine Engine = Play.LoadScene();
        var Gauge = Object.Instantiate(Engine.GaugePrefab.gameObject).GetComponent<GaugeController>();
        Gauge.BarImage.color = new Color(0f, 0f, 0f, 0.8f);
        Gauge.GaugeSetup = Engine.ActionDefinitions[0].GaugeSetup;

        // Level clamped; the bar's height and its gradient colour (red to green), its alpha kept
        float[] Levels = { 1.5f, -1f, 0.5f };
        // Levels are clamped to 0..1. At 0.5 the bar's red should be 1 - 0.4 = 0.6 and its green
        // 0.2 + 0.4 = 0.6, while alpha stays at the 0.8 set above.
        float[] Shown = { 1f, 0f, 0.5f };
        for (int I = 0; I < Levels.Length; I++)
        {
            Gauge.CurrentLevel = Levels[I];
            Assert.Equal(Shown[I], Gauge.CurrentLevel);
            Assert.Equal(new Vector3(1f, Shown[I], 1f), Gauge.BarImage.transform.localScale);
            Color Bar = Gauge.BarImage.color;
            Assert.Equal(1f - 0.8f * Shown[I], Bar.r, 1e-5f);
            Assert.Equal(0.2f + 0.8f * Shown[I], Bar.g, 1e-5f);
            Assert.Equal(0.8f, Bar.a);
        }

        // The ready icon shows and turns at 60 degrees a second
        Assert.False(Gauge.ReadyIcon.gameObject.activeSelf);
        Gauge.IsReady = true;
        // Fifty frames of 0.02 s make one second, so the icon should then stand at 60 degrees.
        Play.Frames(50);
        Assert.True(Gauge.ReadyIcon.gameObject.activeSelf);
        Assert.Equal(60f, Gauge.ReadyIcon.localEulerAngles.z, 0.1f);
        Gauge.IsReady = false;
        Assert.False(Gauge.ReadyIcon.gameObject.activeSelf);

        // Activated, the action icon and its text blink; inactive, they hide
        Gauge.ActionState = GaugeController.ActionIconState.Activated;
        var Alphas = new HashSet<float>();
        bool Hidden = false;
        for (int I = 0; I < 50; I++)
        {
            Play.Frames(1);
            Hidden |= !Gauge.ActionIcon.gameObject.activeSelf;
            // A hidden icon is recorded as alpha 0, so one blink yields several distinct values,
            // including full opacity.
            Alphas.Add(Gauge.ActionIcon.gameObject.activeSelf ? Gauge.ActionIcon.color.a : 0f);
            Assert.Equal(Gauge.ActionIcon.color.a, Gauge.ActionText.color.a);
        }
        Assert.True(Hidden && Alphas.Count > 4 && Alphas.Contains(1f));
        Gauge.ActionState = GaugeController.ActionIconState.Inactive;
        Play.Frames(10);
        Assert.False(Gauge.ActionIcon.gameObject.activeSelf);
    }
}
