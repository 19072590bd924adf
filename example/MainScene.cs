// The host's part: what Unity's main scene and its assets would hold, built with plain values, each
// object's fields set before it is activated, as the editor would have deserialized them.
// Missing art is a blank placeholder (an empty Sprite, a Material with no texture, empty cell objects).
using System;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    /// <summary>
    /// Prefabs are built under an inactive root, and the engine's object stays inactive while each
    /// of its fields is assigned. Only the final SetActive(true) lets the engine's Awake run, so it
    /// sees every reference and definition already set.
    /// </summary>
    public static void Build(int BuildIndex)
    {
        var Prefabs = new GameObject("Prefabs");
        // Every prefab is parented below this inactive root, so its scripts are not awoken, not
        // stepped and not found by FindObjectsOfType or FindWithTag. A clone made by Instantiate
        // is a root that keeps the prefab's own activeSelf, which stays true, so clones come
        // alive.
        Prefabs.SetActive(false);

        var EngineObject = new GameObject("Game Engine");
        EngineObject.SetActive(false);
        var Engine = EngineObject.AddComponent<GameEngine>();
        Engine.MapPrefab = BuildMap(Prefabs.transform);
        Engine.PlayerProgJetPrefab = BuildProgJet(Prefabs.transform);
        Engine.GuardianPrefab = BuildGuardian(Prefabs.transform);
        Engine.GaugePrefab = BuildGauge(Prefabs.transform);
        // The menu camera, backdrop and world node are roots outside the Canvas, each active from
        // the start.
        Engine.CameraForMenu = Add<Camera>("Menu Camera", null);
        Engine.MenuBackdrop = Node("Menu Backdrop", null);
        Engine.WorldNode = Node("World", null);

        // Each panel hangs under Canvas. The engine does not keep the labels with fixed text; the
        // empty labels are handed to it and start blank.
        var Canvas = Node("Canvas", null);
        Engine.MenuPanelUI = Node("Menu Panel", Canvas);
        Label("Title", Engine.MenuPanelUI, "PROG-JET");
        Label("Start Button", Engine.MenuPanelUI, "[Enter] Start");
        Engine.GamePanelUI = Node("Game Panel", Canvas);
        Engine.ActionContainer = Node("Action Container", Engine.GamePanelUI);
        Engine.ScoreUI = Label("Score", Engine.GamePanelUI, "");
        Engine.TimeUI = Label("Time", Engine.GamePanelUI, "");
        Engine.GameOverPanelUI = Node("Game Over Panel", Canvas);
        Engine.GameOverMessageUI = Label("Game Over Message", Engine.GameOverPanelUI, "");
        Engine.GameOverScoreUI = Label("Game Over Score", Engine.GameOverPanelUI, "");
        Engine.GameOverTimeUI = Label("Game Over Time", Engine.GameOverPanelUI, "");
        Label("Return Button", Engine.GameOverPanelUI, "[Enter] Return");

        // One definition per action cell type, each built by Action below. Star's definition
        // differs only in a gain of 0.5 instead of 0.25 and a decrement speed of 0.25 instead of
        // 0.1.
        Engine.ActionDefinitions = new[]
        {
            Action(CellType.Capacitor, 0.25f, 0.5f, 0.1f),
            Action(CellType.Resistor, 0.25f, 0.5f, 0.1f),
            Action(CellType.GroundMass, 0.25f, 0.5f, 0.1f),
            Action(CellType.Star, 0.5f, 0.5f, 0.25f),
        };
        EngineObject.SetActive(true);
    }

    private static MapController BuildMap(Transform Prefabs)
    {
        // The map component sits on a prefab object. Its setup and cell set are ScriptableObject
        // instances that Asset fills before they are stored.
        var Map = Add<MapController>("Map", Prefabs);
        Map.MapSetup = Asset<MapSetup>(Setup => { Setup.Width = 24; Setup.Height = 16; });
        Map.MapCellSet = Asset<MapCellSet>(Set =>
        {
            Set.Size = 2f;
            Set.BorderFlySafeHeight = 6f;
            // The array has (int)CellType.Star slots, and each type goes to slot (int)Type - 1, so
            // Star lands in the last slot, at index (int)Star - 1.
            Set.PrefabsPerType = new MapCellSet.PrefabSubset[(int)CellType.Star];
            for (var Type = CellType.DefaultBorder; Type <= CellType.Star; Type++)
            {
                // Each cell prefab is an empty node named from the enum, such as "Star Cell",
                // placed under the inactive prefab root. Every subset holds exactly one prefab.
                Set.PrefabsPerType[(int)Type - 1] = new MapCellSet.PrefabSubset { CellType = Type, Prefabs = new[] { Node(Type + " Cell", Prefabs).gameObject } };
            }
        });
        return Map;
    }

    // The jet crosses a cell (2 units) in half a second.
    private static ProgJetController BuildProgJet(Transform Prefabs)
    {
        var Jet = Add<ProgJetController>("Prog-Jet", Prefabs);
        Jet.Setup = Asset<ProgJetSetup>(Setup => { Setup.MinimumForwarSpeed = 4f; Setup.ForwardSpeedBoostMultiplier = 2f; Setup.RemovedLightWallPerSecond = 2; });
        Jet.ForwardTrailPrefab = Trail("Forward Trail", "Straight", Prefabs);
        Jet.TurnRightTrailPrefab = Trail("Turn Right Trail", "Right Curve", Prefabs);
        Jet.TurnLeftTrailPrefab = Trail("Turn Left Trail", "Left Curve", Prefabs);
        // The animated trail, the turn indicator and both pursuit-camera nodes are children of the
        // jet, so they follow its position and rotation.
        Jet.AnimatedTrail = Node("Animated Trail", Jet.transform);
        Jet.MinimumAnimatedTrailScaleZ = 0.1f;
        Jet.MaximumAnimatedTrailScaleZ = 1f;
        Jet.TurnIndicatorNode = Node("Turn Indicator", Jet.transform);
        Jet.TurnLeftIcon = Add<SpriteRenderer>("Turn Left Icon", Jet.TurnIndicatorNode);
        Jet.TurnRightIcon = Add<SpriteRenderer>("Turn Right Icon", Jet.TurnIndicatorNode);
        Jet.PassiveTurnIconAlpha = 0.25f;
        Jet.ActivatedTurnIconAlpha = 1f;
        Jet.PursuitCamera = Add<Camera>("Pursuit Camera", Jet.transform);
        Jet.PursuitCameraPosition = Node("Pursuit Camera Position", Jet.transform);
        // These offsets are in the jet's local frame: the camera sits 4 up and 6 behind (negative
        // Z is backwards), and the point it aims at lies 4 ahead, 10 units in front of the camera
        // along the jet's forward axis.
        Jet.PursuitCameraPosition.localPosition = new Vector3(0f, 4f, -6f);
        Jet.PursuitCameraTarget = Node("Pursuit Camera Target", Jet.transform);
        Jet.PursuitCameraTarget.localPosition = new Vector3(0f, 0f, 4f);
        return Jet;
    }

    // Its shape is a blank placeholder named after it.
    private static GameObject Trail(string Name, string Shape, Transform Prefabs)
    {
        var Trail = Node(Name, Prefabs);
        Node(Shape, Trail);
        // The starting point is inactive from the start, and a clone keeps that activeSelf, so it
        // stays inactive in every instantiated trail.
        Node("Starting Point", Trail).gameObject.SetActive(false);
        return Trail.gameObject;
    }

    private static GuardianController BuildGuardian(Transform Prefabs)
    {
        var Guardian = Add<GuardianController>("Guardian", Prefabs);
        Guardian.Setup = Asset<GuardianSetup>(Setup =>
        {
            Setup.MaximumForwardSpeed = 10f;
            Setup.MaximumVerticalSpeed = 3f;
            Setup.MinimumRotationSpeed = 60f;
            Setup.MaximumRotationSpeed = 120f;
            Setup.LightWallDetectionRadius = 10f;
            Setup.AttackRadius = 2f;
            Setup.PlayerDetectionRadius = 8f;
        });
        Guardian.OverMapFlyHeight = 3f;
        Guardian.SafeRadius = 2f;
        // The two spots mirror each other: Side -1 puts the left spot at x -1, and Side 1 puts the
        // right spot at x 1.
        Guardian.Spots = new[] { Spot("Left Spot", Guardian.transform, -1f), Spot("Right Spot", Guardian.transform, 1f) };
        Guardian.gameObject.AddComponent<SphereCollider>().radius = 1f;
        // The solid body sphere (radius 1) sits on the guardian's own object, and this trigger
        // sensor of radius 3 sits on a child. Trigger contacts skip pairs under the same root
        // object, so the sensor never reports the guardian's own body. Against another root's
        // sphere of radius 1, a contact starts when the centres are less than 3 + 1 = 4 apart.
        var Sensor = Add<SphereCollider>("Collision Sensor", Guardian.transform);
        Sensor.radius = 3f;
        Sensor.isTrigger = true;
        Sensor.gameObject.AddComponent<CollisionSensor>();
        return Guardian;
    }

    private static SpotController Spot(string Name, Transform Guardian, float Side)
    {
        var Spot = Add<SpotController>(Name, Guardian);
        // Each spot sits one unit to its side, half a unit below and half a unit ahead of the
        // guardian's centre.
        Spot.transform.localPosition = new Vector3(Side, -0.5f, 0.5f);
        Spot.YawAxis = Node("Yaw Axis", Spot.transform);
        Spot.MinimumYawAngle = -60f;
        Spot.MedianYawAngle = 0f;
        Spot.MaximumYawAngle = 60f;
        // The pitch axis is a child of the yaw axis, and the light and cone are children of the
        // pitch axis. A pitch therefore turns within the current yaw, and both rotations carry the
        // light and the cone.
        Spot.PitchAxis = Node("Pitch Axis", Spot.YawAxis);
        Spot.MinimumPitchAngle = -80f;
        Spot.MedianPitchAngle = -45f;
        Spot.MaximumPitchAngle = 0f;
        Spot.SpotLight = Add<Light>("Spot Light", Spot.PitchAxis);
        Spot.MinimumLightIntensity = 0.5f;
        Spot.MaximumLightIntensity = 2f;
        Spot.SpotMesh = Add<MeshRenderer>("Spot Cone", Spot.PitchAxis);
        // Setting _TintColor gives the blank material that colour property; a colour that was
        // never set reads back as transparent black.
        Spot.SpotMesh.sharedMaterial = new Material();
        Spot.SpotMesh.sharedMaterial.SetColor(Shader.PropertyToID("_TintColor"), Color.white);
        Spot.MinimumSpotMeshTintAlpha = 0.1f;
        Spot.MaximumSpotMeshTintAlpha = 0.4f;
        Spot.SpotMeshAnimationSpeed = new Vector2(0.1f, 0.3f);
        return Spot;
    }

    // A 64 x 64 gauge; the action key's text blinks with the action icon.
    private static GaugeController BuildGauge(Transform Prefabs)
    {
        // Passing typeof(RectTransform) makes the node's transform a RectTransform, which is why
        // the cast holds; a plain Transform would fail it.
        var Rect = (RectTransform)Node("Gauge", Prefabs, typeof(RectTransform));
        Rect.offsetMin = new Vector2(-32f, -32f);
        Rect.offsetMax = new Vector2(32f, 32f);
        var Gauge = Rect.gameObject.AddComponent<GaugeController>();
        Gauge.IconImage = Add<Image>("Icon", Rect);
        Gauge.BarImage = Add<Image>("Bar", Rect);
        Gauge.ReadyIcon = Node("Ready Icon", Rect);
        Gauge.ActionIcon = Add<Image>("Action Icon", Rect);
        Gauge.ActionText = Add<Text>("Action Key", Gauge.ActionIcon.transform);
        return Gauge;
    }

    /// <summary>
    /// Each call builds its own gradient and its own GaugeSetup asset, with a new blank Sprite as
    /// the icon, so no two definitions share a setup.
    /// </summary>
    private static GameEngine.ActionDefinition Action(CellType Type, float IncrementValuePerGain, float MinimumLoadValueToUse, float UsageDecrementSpeed)
    {
        var BarGradient = new Gradient();
        // The bar colour runs from red at 0 to green at 1, and the single alpha key keeps it fully
        // opaque over the whole range.
        BarGradient.SetKeys(
            new[] { new GradientColorKey(new Color(1f, 0.2f, 0.2f), 0f), new GradientColorKey(new Color(0.2f, 1f, 0.4f), 1f) },
            new[] { new GradientAlphaKey(1f, 0f) });
        return new GameEngine.ActionDefinition
        {
            CellType = Type,
            GaugeSetup = Asset<GaugeSetup>(Setup =>
            {
                Setup.Icon = new Sprite();
                Setup.BarGradient = BarGradient;
                Setup.IncrementValuePerGain = IncrementValuePerGain;
                Setup.MinimumLoadValueToUse = MinimumLoadValueToUse;
                Setup.UsageDecrementSpeed = UsageDecrementSpeed;
            })
        };
    }

    /// <summary>
    /// Fill runs on the new instance before it is returned, so a setup is complete before any
    /// component field refers to it.
    /// </summary>
    private static T Asset<T>(Action<T> Fill) where T : ScriptableObject, new()
    {
        var Result = ScriptableObject.CreateInstance<T>();
        Fill(Result);
        return Result;
    }

    /// <summary>
    /// A Parent of null leaves the object a root. The parent setter keeps the world pose, and a new
    /// object starts at the world origin.
    /// </summary>
    private static Transform Node(string Name, Transform Parent, params Type[] Components)
    {
        var Result = new GameObject(Name, Components);
        Result.transform.parent = Parent;
        return Result.transform;
    }

    private static T Add<T>(string Name, Transform Parent) where T : Component, new()
    {
        // AddComponent awakes a script at once only when its object is active in hierarchy. Under
        // the inactive prefab root or the inactive engine object, the Awake waits for activation.
        return Node(Name, Parent).gameObject.AddComponent<T>();
    }

    private static Text Label(string Name, Transform Parent, string Content)
    {
        var Result = Add<Text>(Name, Parent);
        Result.text = Content;
        return Result;
    }
}
