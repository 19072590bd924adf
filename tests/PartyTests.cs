/*
 * Starts parties through GameEngine and checks what appears. The menu comes back when the map
 * cannot be generated; otherwise the four gauges are laid out, the map, the jet and three to five
 * guardians exist, and score and time run. The second test returns from game over and checks that
 * a new engine, showing its menu, replaces the old one. Number strips spaces and "cycles" from a
 * UI text before parsing it.
 */
using UnityEngine;
using Xunit;

public class PartyTests
{
    private static int Number(string Text)
    {
        return int.Parse(Text.Replace(" ", "").Replace("cycles", ""));
    }

    [Fact]
    public void StartingAPartyMakesTheGaugesTheMapTheJetAndTheGuardiansAndRunsIt()
    {
        GameEngine Engine = Play.LoadScene();

        // A map that cannot be generated brings the menu back; the next party runs once
        MapSetup Setup = Engine.MapPrefab.MapSetup;
        Engine.MapPrefab.MapSetup = null;
        Engine.StartGameParty();
        Assert.True(Engine.MenuPanelUI.gameObject.activeSelf);
        // The setup goes back onto the map left in the scene rather than onto the prefab, and the
        // next party then starts.
        Play.Map.MapSetup = Setup;
        Engine.StartGameParty();
        Assert.False(Engine.MenuPanelUI.gameObject.activeSelf);
        Assert.True(Play.Until(() => Engine.GamePanelUI.gameObject.activeSelf, 100));

        // Gauges 1..4, 64 wide and 16 apart, centred
        Assert.Equal(4, Engine.ActionContainer.childCount);
        for (int I = 0; I < 4; I++)
        {
            var Gauge = Engine.ActionContainer.GetChild(I).GetComponent<GaugeController>();
            Assert.Equal((I + 1).ToString(), Gauge.ActionTextContent);
            // Gauges 64 wide and 16 apart give a pitch of 80, so four gauges centred on 0 sit at
            // -120, -40, 40 and 120.
            Assert.Equal(-120f + 80f * I, Gauge.GetComponent<RectTransform>().anchoredPosition.x);
        }

        Assert.Equal(CellType.SpecialBorder, Play.Map.GetCellType(15, 23));
        Assert.True(Play.Jet.gameObject.activeSelf);
        Assert.True(Play.Map.CellIsFree(Play.JetCell.iz, Play.JetCell.ix));
        Assert.InRange(Object.FindObjectsOfType<GuardianController>().Length, 3, 5);

        int Score = Number(Engine.ScoreUI.text);
        Play.Frames(60);
        Assert.True(Number(Engine.ScoreUI.text) > Score);
        // Sixty frames of 0.02 s are 1.2 seconds, shown as 1 in the time text.
        Assert.Equal(1, Number(Engine.TimeUI.text));
    }

    [Fact]
    public void ReturningFromTheGameOverPanelLoadsTheSceneAgain()
    {
        GameEngine Engine = Play.StartParty();
        Assert.True(Play.Until(() => Engine.GameOverPanelUI.gameObject.activeSelf, 3000));
        Engine.ReturnToMainMenu();

        GameEngine Again = GameEngine.Instance;
        Assert.NotSame(Engine, Again);
        Assert.True(Again.MenuPanelUI.gameObject.activeSelf);
        Assert.False(Again.GameOverPanelUI.gameObject.activeSelf);
        Assert.Null(Play.Map);
        Again.StartGameParty();
        Assert.True(Play.Until(() => Play.Jet != null, 100));
    }
}
