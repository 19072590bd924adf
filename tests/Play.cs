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
}
