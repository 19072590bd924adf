/*
 * Checks guardian behaviour in played scenes. Guardians spawn around a map moved off the origin,
 * fly in to OverMapFlyHeight with their spots lit, wander over inner cells with their spots dark,
 * and stop when a collider stays beside them. Other tests wait for an attack and compare the holes
 * with the jet's light walls, check which events a collision sensor reports, and aim a spot at
 * targets inside and outside its angle limits. The two helpers read positions through Play.Map:
 * one tests whether a point is over a non-border cell, the other drops the height for horizontal
 * comparisons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GuardianTests
{
    private static bool OverInnerCell(Vector3 Position)
    {
        MapController.MapCell Cell;
        // Points off the grid fail IsOverCell, and both border types count as outside.
        return Play.Map.IsOverCell(Position, out Cell) && Cell.Type != CellType.DefaultBorder && Cell.Type != CellType.SpecialBorder;
    }

    private static Vector3 Flat(Vector3 Position)
    {
        return new Vector3(Position.x, 0f, Position.z);
    }

    [Fact]
    public void GuardiansFlyInScanAndWanderOverTheInnerCellsAndStopMovingOnACollisionRisk()
    {
        // They spawn around a map away from the world's origin and see no light wall: after scanning
        // they wander, till the jet is destroyed
        GameEngine Engine = Play.LoadScene(4);
        // A zero radius keeps light walls out of the guardians' sight. Moving WorldNode checks
        // that positions follow the map rather than world zero.
        Engine.GuardianPrefab.Setup.LightWallDetectionRadius = 0f;
        Engine.WorldNode.position = new Vector3(100f, 0f, 50f);
        Engine.StartGameParty();
        Assert.True(Play.Until(() => Play.Jet != null, 100));
        GuardianController[] Guardians = Object.FindObjectsOfType<GuardianController>();
        Assert.All(Guardians, Guardian => Assert.False(OverInnerCell(Guardian.transform.position)));
        // Spawned outside the inner cells, at a horizontal distance from the map's centre between
        // 24 and 1.6 × 2 × 24 = 76.8.
        Assert.All(Guardians, Guardian => Assert.InRange((Flat(Guardian.transform.position) - Flat(Play.Map.transform.position)).magnitude, 24f, 1.6f * 2f * 24f));

        var Arrived = new bool[Guardians.Length];
        var Moved = new bool[Guardians.Length];
        Vector3[] Last = Guardians.Select(Guardian => Flat(Guardian.transform.position)).ToArray();
        SphereCollider Blocker = null;
        Vector3 BlockedAt = Vector3.zero;
        int BlockedFrames = 0;
        Assert.True(Play.Until(() =>
        {
            for (int I = 0; I < Guardians.Length; I++)
            {
                Vector3 Position = Guardians[I].transform.position;
                // Motion is judged on the flattened position, so a change of height while flying
                // in does not count as moving.
                bool Moving = !Flat(Position).Equals(Last[I]);
                Last[I] = Flat(Position);
                if (!Arrived[I])
                {
                    // A guardian has arrived once it is over an inner cell at its fly height.
                    // Before that every spot must be off, and at arrival all must be on.
                    Arrived[I] = OverInnerCell(Position) && Position.y == Guardians[I].OverMapFlyHeight;
                    Assert.Equal(Arrived[I], Guardians[I].Spots.All(Spot => Spot.LightIsOn));
                    continue;
                }
                Assert.True(OverInnerCell(Position));
                Assert.Equal(Guardians[I].OverMapFlyHeight, Position.y);
                // After arrival a guardian may move only while all its spots are off.
                Assert.True(!Moving || Guardians[I].Spots.All(Spot => !Spot.LightIsOn));
                Moved[I] |= Moving;
            }

            // A body beside the first guardian once it moves: its sensor reports the risk
            if (Blocker == null && Moved[0])
            {
                Blocker = new GameObject("Blocker").AddComponent<SphereCollider>();
            }
            if (Blocker != null)
            {
                Blocker.transform.position = Guardians[0].transform.position;
                // Keeps the position from the third blocked frame. At the end the guardian must
                // still be there, so it stopped once the risk was reported.
                BlockedAt = ++BlockedFrames == 3 ? Last[0] : BlockedAt;
            }
            // Ends once every guardian has moved and the blocker has followed the first for more
            // than 1500 frames. All of this must happen within 5000 frames, with the jet steered.
            return Moved.All(Done => Done) && BlockedFrames > 1500;
        }, 5000, true));
        Assert.Equal(BlockedAt, Last[0]);
    }

    [Fact]
    public void AnAttackMakesHolesAndCutsTheLightWallThere()
    {
        Play.StartParty();
        CellPosition[] Walls = null;
        Assert.True(Play.Until(() =>
        {
            bool Attacked = Play.Map.DestroyedCellCount > 0;
            // The light wall cells are copied on each frame until the first destroyed cell
            // appears, so Walls holds those of the frame before the attack.
            Walls = Attacked ? Walls : Play.Jet.LightWallPositions.ToArray();
            return Attacked;
        }, 4000, true));

        var Holes = new List<CellPosition>();
        for (int iz = 0; iz < 16; iz++)
        {
            for (int ix = 0; ix < 24; ix++)
            {
                if (Play.Map.GetCellType(iz, ix) == CellType.None)
                {
                    Holes.Add(new CellPosition(iz, ix));
                    // A hole is never free, so the autopilot never steers the jet onto it.
                    Assert.False(Play.Map.CellIsFree(iz, ix));
                }
            }
        }
        Assert.Equal(Play.Map.DestroyedCellCount, Holes.Count);
        Assert.Contains(Walls, Holes.Contains);
        // At least one earlier wall cell has become a hole, no remaining wall stands on one, and
        // every wall node is still over ground.
        Assert.DoesNotContain(Play.Jet.LightWallPositions, Holes.Contains);
        MapController.MapCell Cell;
        Assert.All(Play.Jet.LightWallNodes, Wall => Assert.True(Play.Map.IsOverCell(Wall.position, out Cell) && Cell.Type != CellType.None));
    }

    [Fact]
    public void TheCollisionSensorReportsTheEventsItFollowsButNeverAnotherSensor()
    {
        GameEngine Engine = Play.LoadScene();
        GameObject Guardian = Object.Instantiate(Engine.GuardianPrefab.gameObject);
        GameObject Other = Object.Instantiate(Engine.GuardianPrefab.gameObject);
        Guardian.SetActive(true);
        Other.SetActive(true);
        CollisionSensor Sensor = Guardian.GetComponentInChildren<CollisionSensor>();
        var Reported = new List<CollisionSensor.EventType>();
        Sensor.OnCollision += (Source, Type, Collider) => Reported.Add(Type);

        // Sensors overlap, bodies stay out of the other's sensor
        Other.transform.position = new Vector3(5f, 0f, 0f);
        Play.Frames(3);
        Assert.Empty(Reported);

        var Body = new GameObject("Body").AddComponent<SphereCollider>();
        Body.transform.position = new Vector3(0f, 0f, 2f);
        Play.Frames(2);
        Body.transform.position = new Vector3(0f, 0f, 20f);
        Play.Frames(1);
        // With its initial setting, the sensor reports only Stay for a body that enters and then
        // leaves.
        Assert.Equal(new[] { CollisionSensor.EventType.Stay }, Reported);

        Sensor.EventTypesToFollow = CollisionSensor.EventType.EnterAndExit;
        Body.transform.position = new Vector3(0f, 0f, 2f);
        Play.Frames(2);
        Body.transform.position = new Vector3(0f, 0f, 20f);
        Play.Frames(1);
        // Once set to EnterAndExit, the same move in and out adds Enter and then Exit, with no
        // Stay.
        Assert.Equal(new[] { CollisionSensor.EventType.Stay, CollisionSensor.EventType.Enter, CollisionSensor.EventType.Exit }, Reported);
    }

    [Fact]
    public void ASpotLooksAtATargetWithinItsLimitsOrStopsAtTheLimit()
    {
        GameEngine Engine = Play.LoadScene();
        GameObject Guardian = Object.Instantiate(Engine.GuardianPrefab.gameObject);
        Guardian.SetActive(true);
        SpotController Spot = Guardian.GetComponent<GuardianController>().Spots[0];
        Vector3 Eye = Spot.transform.position;

        // 84 degrees to the right, 60 at most; above, 0 at most
        Assert.False(Spot.LookAt(Eye + new Vector3(10f, 5f, 1f)));
        // Yaw and pitch read as fractions of their limits. Eighty-four degrees right is clamped to
        // 60, which gives 1. Looking up is clamped to 0 degrees, which is also 1 on a scale
        // centred on -45 with a 45 degree range. LookAt returns false when it clamps.
        Assert.Equal(1f, Spot.YawAngle);
        Assert.Equal(1f, Spot.PitchAngle);

        // From there, 21.8 degrees to the right of a median of 0; 29.1 degrees down, over a median of -45:
        // the pitch axis points at it
        Vector3 Target = Eye + new Vector3(2f, -3f, 5f);
        // Yaw is atan(2/5) = 21.8 degrees. Pitch is atan(3 / sqrt(29)) = 29.12 degrees down, which
        // gives (45 - 29.12) / 45 ≈ 0.353.
        Assert.True(Spot.LookAt(Target));
        Assert.Equal(21.8f / 60f, Spot.YawAngle, 1e-3f);
        Assert.Equal((45f - 29.12f) / 45f, Spot.PitchAngle, 1e-3f);
        Assert.True((Spot.PitchAxis.forward - (Target - Eye).normalized).magnitude < 1e-3f);

        // The cone's tint alpha follows the light's intensity
        Spot.LightIntensity = 0.5f;
        Play.Frames(1);
        Assert.Equal(0.25f, Spot.SpotMesh.materials[0].GetColor(Shader.PropertyToID("_TintColor")).a, 1e-5f);
    }
}
