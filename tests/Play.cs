using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The example's scene as the program joins it, Random seeded, frames stepped as the host does.
internal static class Play
{
    /// <summary>
    /// 50 frames a second.
    /// </summary>
    public const float DeltaTime = 0.02f;

    public static GameEngine LoadScene(int Seed = 1)
    {
        // Seeded before the scene is built, so everything drawn while building comes from this
        // seed's sequence.
        UnityEngine.Random.InitState(Seed);
        SceneManager.SceneBuilder = MainScene.Build;
        SceneManager.LoadScene(0);
        return GameEngine.Instance;
    }

    // A party started: its map generated and the prog-jet spawned.
    public static GameEngine StartParty(int Seed = 1)
    {
        GameEngine Engine = LoadScene(Seed);
        Engine.StartGameParty();
        Assert.True(Until(() => Jet != null, 100));
        return Engine;
    }

    // Steps frames until Condition holds, steering the jet clear of what is not free when asked;
    // false when it does not hold within MaximumFrames.
    public static bool Until(Func<bool> Condition, int MaximumFrames, bool Steer = false)
    {
        // Condition is checked before every step and once more after the last, so no frame is
        // stepped when it already holds.
        for (int I = 0; I < MaximumFrames && !Condition(); I++)
        {
            if (Steer)
            {
                // Fed before the step so that this frame reads the turn.
                Autopilot();
            }
            Frame.Step(DeltaTime);
        }
        return Condition();
    }

    public static void Frames(int Count)
    {
        // The condition never holds, so exactly Count frames are stepped.
        Until(() => false, Count);
    }

    public static ProgJetController Jet
    {
        // Null while no object is tagged Player, which StartParty waits on.
        get { return GameObject.FindWithTag("Player")?.GetComponent<ProgJetController>(); }
    }

    public static MapController Map
    {
        // Null when the scene has no map, as after a reload.
        get { return UnityEngine.Object.FindObjectsOfType<MapController>().FirstOrDefault(); }
    }

    // The turn indicator stands on the centre of the jet's cell.
    public static CellPosition JetCell
    {
        get
        {
            MapController.MapCell Cell;
            Assert.True(Map.IsOverCell(Jet.TurnIndicatorNode.position, out Cell));
            return Cell.Position;
        }
    }

    public static Orientation JetHeading
    {
        // Yaw is rounded to the nearest quarter turn, and % 4 folds 360° back to North: 359.6°
        // gives 4 % 4 = 0.
        get { return (Orientation)(Mathf.RoundToInt(Jet.transform.eulerAngles.y / 90f) % 4); }
    }

    // The gauge of that key, filled and ready as entering its cells would make it.
    public static GaugeController ReadyGauge(int Key, float Level)
    {
        var Gauge = GameEngine.Instance.ActionContainer.GetChild(Key - 1).GetComponent<GaugeController>();
        // Set directly, without entering any cell.
        Gauge.CurrentLevel = Level;
        Gauge.IsReady = true;
        Gauge.ActionState = GaugeController.ActionIconState.Available;
        return Gauge;
    }

    public static void PressKey(int Key)
    {
        // Keys 1..4 map to Alpha1..Alpha4, and a frame is stepped so the key is read.
        Input.FeedKeyDown(KeyCode.Alpha1 + (Key - 1));
        Frame.Step(DeltaTime);
    }

    // Feeds a turn when the cell ahead is not free, towards the side with the longer free run.
    private static void Autopilot()
    {
        MapController Map = Play.Map;
        CellPosition Cell = JetCell;
        Orientation Heading = JetHeading;
        if (FreeRun(Map, Cell, Heading) == 0)
        {
            // Left is Heading + 3 and right is Heading + 1, both modulo 4; on a tie the jet turns
            // left.
            bool Left = FreeRun(Map, Cell, (Orientation)(((int)Heading + 3) % 4)) >= FreeRun(Map, Cell, (Orientation)(((int)Heading + 1) % 4));
            Input.FeedButtonUp(Left ? "ProgJet - Turn Left" : "ProgJet - Turn Right");
        }
    }

    private static int FreeRun(MapController Map, CellPosition Cell, Orientation Heading)
    {
        int Run = 0;
        // Ends at the first cell that is not free; the border ring and off-grid cells are never
        // free, so every run ends.
        while (Map.CellIsFree(Heading.GetDestinationZ(Cell.iz), Heading.GetDestinationX(Cell.ix)))
        {
            Cell = new CellPosition(Heading.GetDestinationZ(Cell.iz), Heading.GetDestinationX(Cell.ix));
            Run++;
        }
        return Run;
    }
}
