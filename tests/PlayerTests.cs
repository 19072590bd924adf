/*
 * Plays parties and checks the jet. The tests cover turns queued per cell, a light wall in each
 * cell left, the pursuit camera, gauge filling and scoring on each cell entered, game over against
 * a border, and the Capacitor, Ground Mass and Star actions. The tables give each cell type's
 * score value and, per gauge in ActionContainer order, the multiplier applied while that gauge is
 * ready and while it is activated. Most tests step frames with Play.Until, steering so the jet
 * lives long enough, and read values from handlers on the jet's events or from UI texts parsed by
 * Number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    private static readonly Dictionary<CellType, float> s_CellValues = new Dictionary<CellType, float>
    {
        { CellType.Normal, 5f }, { CellType.Capacitor, 25f }, { CellType.Resistor, 50f }, { CellType.GroundMass, 100f }, { CellType.Star, 1000f },
    };
    /// <summary>
    /// Indexed like the gauges: 0 Capacitor, 1 Resistor, 2 Ground Mass, 3 Star.
    /// </summary>
    private static readonly float[] s_ReadyMultipliers = { 2.5f, 3.5f, 5f, 17f };
    private static readonly float[] s_ActivatedMultipliers = { 10f, 7f, 35f, 152f };

    private static float Number(string Text)
    {
        return float.Parse(Text.Replace(" ", "").Replace("cycles", ""));
    }

    // Steps frames until the game-over panel shows; the score and time texts of the frame before.
    private static string[] UntilGameOver(GameEngine Engine, bool Steer)
    {
        string[] Texts = null;
        Assert.True(Play.Until(() =>
        {
            bool Over = Engine.GameOverPanelUI.gameObject.activeSelf;
            // Texts is overwritten only while the panel is hidden, so it keeps the values from the
            // last frame before game over.
            Texts = Over ? Texts : new[] { Engine.ScoreUI.text, Engine.TimeUI.text };
            return Over;
        }, 1000, Steer));
        return Texts;
    }

    private static bool NextCellEntered(CellPosition From)
    {
        // The jet must leave its cell within 30 frames.
        return Play.Until(() => !Play.JetCell.Equals(From), 30);
    }

    [Fact]
    public void TurnsAreQueuedForTheNextCellAndEveryCellLeftGetsALightWall()
    {
        GameEngine Engine = Play.StartParty();
        ProgJetController Jet = Play.Jet;
        CellPosition Start = Play.JetCell;
        Orientation Heading = Play.JetHeading;
        var Exited = new List<CellPosition>();
        Jet.OnCellExiting += (iz, ix) => Exited.Add(new CellPosition(iz, ix));

        // Left then right before the next cell: no turn
        Input.FeedButtonUp("ProgJet - Turn Left");
        Play.Frames(1);
        Input.FeedButtonUp("ProgJet - Turn Right");
        // A left turn and a right turn before the next cell cancel each other, so the jet enters
        // the cell straight ahead.
        Assert.True(NextCellEntered(Start));
        CellPosition Second = Play.JetCell;
        Assert.Equal(new CellPosition(Heading.GetDestinationZ(Start.iz), Heading.GetDestinationX(Start.ix)), Second);

        Input.FeedButtonUp("ProgJet - Turn Left");
        Assert.True(NextCellEntered(Second));
        var Left = (Orientation)(((int)Heading + 3) % 4);
        // A left turn adds three quarter-turns to the heading. For example, East (1) gives (1 + 3)
        // % 4 = 0, North.
        Assert.Equal(Left, Play.JetHeading);
        Assert.Equal(new CellPosition(Left.GetDestinationZ(Second.iz), Left.GetDestinationX(Second.ix)), Play.JetCell);

        // The straight trail in the first cell left, with its starting point; the turning one in the second
        Assert.Equal(new[] { Start, Second }, Jet.LightWallPositions);
        Assert.Equal(new[] { Start, Second }, Exited);
        Transform[] Walls = Jet.LightWallNodes.ToArray();
        Assert.NotNull(Walls[0].Find("Straight"));
        // The first wall is straight and has its starting point. The second is a left curve
        // without one, centred on its cell.
        Assert.True(Walls[0].Find("Starting Point").gameObject.activeSelf);
        Assert.NotNull(Walls[1].Find("Left Curve"));
        Assert.False(Walls[1].Find("Starting Point").gameObject.activeSelf);
        Assert.Equal(Play.Map.GetCellPosition(Second.iz, Second.ix), Walls[1].position);
        Assert.False(Play.Map.CellIsFree(Start.iz, Start.ix));
        Assert.False(Play.Map.CellIsFree(Second.iz, Second.ix));

        // The pursuit camera has left the jet; it follows its place and looks at its target
        Play.Frames(6);
        Transform Camera = Jet.PursuitCamera.transform;
        // After six frames the camera is unparented, within 0.5 of PursuitCameraPosition, and
        // facing PursuitCameraTarget.
        Assert.Null(Camera.parent);
        Assert.True((Camera.position - Jet.PursuitCameraPosition.position).magnitude < 0.5f);
        Vector3 Sight = (Jet.PursuitCameraTarget.position - Camera.position).normalized;
        Assert.True((Camera.forward - Sight).magnitude < 1e-3f);
    }

    [Fact]
    public void EnteringACellFillsTheGaugeOfItsTypeAndScoresItsValueTimesTheMultipliers()
    {
        GameEngine Engine = Play.StartParty();
        GaugeController[] Gauges = Enumerable.Range(0, 4).Select(I => Engine.ActionContainer.GetChild(I).GetComponent<GaugeController>()).ToArray();
        CellType[] GaugeTypes = Engine.ActionDefinitions.Select(Definition => Definition.CellType).ToArray();
        float ScoreBefore = 0f;
        float[] LevelsBefore = null;
        var Entered = new HashSet<CellType>();
        Play.Jet.OnCellExiting += (iz, ix) =>
        {
            ScoreBefore = Number(Engine.ScoreUI.text);
            // Levels and score are captured when the jet leaves a cell, so the entering handler
            // can compare them with the values after entry.
            LevelsBefore = Gauges.Select(Gauge => Gauge.CurrentLevel).ToArray();
        };
        Play.Jet.OnCellEntering += (iz, ix) =>
        {
            CellType Type = Play.Map.GetCellType(iz, ix);
            Entered.Add(Type);
            float Expected = s_CellValues[Type];
            for (int I = 0; I < 4; I++)
            {
                GaugeSetup Setup = Gauges[I].GaugeSetup;
                // Only the gauge whose cell type matches gains IncrementValuePerGain, capped at 1.
                // A gauge is ready from MinimumLoadValueToUse on.
                float Gain = GaugeTypes[I] == Type ? Setup.IncrementValuePerGain : 0f;
                Assert.Equal(Math.Min(1f, LevelsBefore[I] + Gain), Gauges[I].CurrentLevel, 1e-5f);
                Assert.Equal(Gauges[I].CurrentLevel >= Setup.MinimumLoadValueToUse, Gauges[I].IsReady);
                Assert.True(!Gauges[I].IsReady || Gauges[I].ActionState != GaugeController.ActionIconState.Inactive);
                Expected *= Gauges[I].IsReady ? s_ReadyMultipliers[I] : 1f;
                // The expected gain is the cell value times the multipliers of each gauge. For
                // example, a Normal cell (5) with the Resistor ready (3.5) and activated (7) gives
                // 5 × 3.5 × 7 = 122.5.
                Expected *= Gauges[I].ActionState == GaugeController.ActionIconState.Activated ? s_ActivatedMultipliers[I] : 1f;
            }
            // The gain may differ by 2 plus a millionth of the score before entry.
            Assert.Equal(Expected, Number(Engine.ScoreUI.text) - ScoreBefore, 2f + ScoreBefore * 1e-6f);
        };

        // The Resistor only multiplies: activated as soon as it is available
        Assert.True(Play.Until(() => Gauges[1].ActionState == GaugeController.ActionIconState.Available, 3000, true));
        Play.PressKey(2);
        Assert.Equal(GaugeController.ActionIconState.Activated, Gauges[1].ActionState);
        // Runs until all five cell types have been entered and the Resistor's activation has
        // ended.
        Assert.True(Play.Until(() => Entered.Count == 5 && Gauges[1].ActionState != GaugeController.ActionIconState.Activated, 3000, true));
    }

    [Fact]
    public void SteeringIntoTheBorderDestroysTheJetAndStopsEverything()
    {
        GameEngine Engine = Play.StartParty();
        string[] Texts = UntilGameOver(Engine, false);
        Orientation Heading = Play.JetHeading;
        CellPosition Cell = Play.JetCell;
        // Without steering, the jet flies straight until it is destroyed, facing a DefaultBorder
        // cell.
        Assert.Equal(CellType.DefaultBorder, Play.Map.GetCellType(Heading.GetDestinationZ(Cell.iz), Heading.GetDestinationX(Cell.ix)));
        Assert.Equal("You have been destroyed !", Engine.GameOverMessageUI.text);
        // The game-over panel repeats the score and time from the last frame before it appeared.
        Assert.Equal(Texts, new[] { Engine.GameOverScoreUI.text, Engine.GameOverTimeUI.text });

        Func<Vector3[]> Positions = () => UnityEngine.Object.FindObjectsOfType<GuardianController>().Select(Guardian => Guardian.transform.position).Append(Play.Jet.transform.position).ToArray();
        Vector3[] Before = Positions();
        Play.Frames(100);
        // The guardians and the jet keep their positions through 100 more frames.
        Assert.Equal(Before, Positions());
    }

    [Fact]
    public void TheCapacitorBoostsTheJetWhileActivatedAndAnInactiveGaugeIgnoresItsKey()
    {
        GameEngine Engine = Play.StartParty();
        ProgJetController Jet = Play.Jet;
        GaugeController Capacitor = Engine.ActionContainer.GetChild(0).GetComponent<GaugeController>();
        Play.PressKey(1);
        Play.Frames(10);
        Assert.Equal(GaugeController.ActionIconState.Inactive, Capacitor.ActionState);
        // An inactive gauge ignores its key: the state stays Inactive and the speed stays at 4.
        Assert.Equal(4f, Jet.CurrentForwardSpeed);

        Play.ReadyGauge(1, 1f);
        Play.PressKey(1);
        Assert.Equal(GaugeController.ActionIconState.Activated, Capacitor.ActionState);
        // While activated, the speed reaches 8 within 60 frames. After a second press it drops
        // back to 4, and the gauge has lost level in the meantime.
        Assert.True(Play.Until(() => Jet.CurrentForwardSpeed == 8f, 60, true));
        Play.PressKey(1);
        Assert.Equal(GaugeController.ActionIconState.Available, Capacitor.ActionState);
        Assert.True(Play.Until(() => Jet.CurrentForwardSpeed == 4f, 60, true));
        Assert.True(Capacitor.CurrentLevel < 1f);
    }

    [Fact]
    public void GroundMassRemovesTheLightWallFromItsTailButNeverTheLastOne()
    {
        GameEngine Engine = Play.StartParty();
        ProgJetController Jet = Play.Jet;
        GaugeController GroundMass = Play.ReadyGauge(3, 1f);
        Play.PressKey(3);
        CellPosition[] Walls = null;
        Assert.True(Play.Until(() =>
        {
            bool Stopped = GroundMass.ActionState != GaugeController.ActionIconState.Activated;
            // The wall cells are copied only while the action runs, so Walls holds the last list
            // before the action stopped.
            Walls = Stopped ? Walls : Jet.LightWallPositions.ToArray();
            return Stopped;
        }, 100, true));

        // Nothing left to remove: the action stopped, its gauge still ready
        Assert.Equal(GaugeController.ActionIconState.Available, GroundMass.ActionState);
        Assert.True(GroundMass.CurrentLevel < 1f);
        CellPosition Last = Assert.Single(Jet.LightWallPositions);
        Transform LastWall = Assert.Single(Jet.LightWallNodes);
        Assert.Equal(Play.Map.GetCellPosition(Last.iz, Last.ix), LastWall.position);
        Assert.True(LastWall.Find("Starting Point").gameObject.activeSelf);
        Assert.False(Play.Map.CellIsFree(Last.iz, Last.ix));
        Assert.True(Walls.Length > 1);
        // Every removed wall cell is free again. The remaining wall keeps its starting point, and
        // its cell stays occupied.
        Assert.All(Walls.Where(Cell => !Cell.Equals(Last)), Cell => Assert.True(Play.Map.CellIsFree(Cell.iz, Cell.ix)));
    }

    [Fact]
    public void UsingUpTheStarLeavesTheAreaWithTheScoreTimesTheMapRatio()
    {
        GameEngine Engine = Play.StartParty();
        for (int ix = 1; ix <= 4; ix++)
        {
            Play.Map.DestroyCellGround(1, ix);
        }
        Play.ReadyGauge(4, 0.5f);
        Play.PressKey(4);
        string[] Texts = UntilGameOver(Engine, true);
        Assert.Equal("You have safety left the area", Engine.GameOverMessageUI.text);
        // The final score is the last score times 384 / 380, which is total cells over remaining
        // cells. For example, 1900 becomes 1920.
        Assert.Equal(Number(Texts[0]) * 384f / 380f, Number(Engine.GameOverScoreUI.text), 2f);
    }
}
