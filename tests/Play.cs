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
    public const float DeltaTime = 0.02f;

    public static GameEngine LoadScene(int Seed = 1)
    {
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

    // Steps frames until Condition holds; false when it does not within MaximumFrames.
    public static bool Until(Func<bool> Condition, int MaximumFrames)
    {
        for (int I = 0; I < MaximumFrames && !Condition(); I++)
        {
            Frame.Step(DeltaTime);
        }
        return Condition();
    }

    public static void Frames(int Count)
    {
        Until(() => false, Count);
    }

    public static ProgJetController Jet
    {
        get { return GameObject.FindWithTag("Player")?.GetComponent<ProgJetController>(); }
    }

    public static MapController Map
    {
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
}
