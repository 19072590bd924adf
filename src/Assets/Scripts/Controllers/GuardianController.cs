/*
 * Drives one enemy guardian over a map through a single coroutine that starts once the guardian is
 * spawned. The map, player jet and guardian list must be assigned before SpawnAt, because their
 * setters are ignored afterwards. The coroutine first flies forward until the guardian is over a
 * non-border cell, then flies SafeRadius further and climbs to OverMapFlyHeight. It then loops
 * through a state machine: scanning with the spotlights, wandering to random points, investigating
 * a nearby light wall node, and diving to destroy ground cells. A child CollisionSensor writes
 * Stay contacts into m_CollisionRisk, and LateUpdate clears it every frame, so the coroutine only
 * sees contacts reported since the last LateUpdate.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class GuardianController : MonoBehaviour
{
    /// <summary>
    /// Tuning values for speeds and radii; SpawnAt refuses to start the guardian while this is
    /// null.
    /// </summary>
    public GuardianSetup Setup;
    /// <summary>
    /// Spotlights animated while scanning and aimed while investigating; its length also sizes the
    /// per-spot scan buffers.
    /// </summary>
    public SpotController[] Spots;
    /// <summary>
    /// World y used for cruising, reached after entering the map and returned to after each attack
    /// dive.
    /// </summary>
    public float OverMapFlyHeight;
    /// <summary>
    /// Horizontal distance flown past the map entry point before climbing, and also part of the
    /// margin that insets the wandering area from the map edges.
    /// </summary>
    public float SafeRadius;

    /// <summary>
    /// Can only be set before a successful SpawnAt; later writes are silently dropped. The
    /// coroutine reads the map size, cell size and cell types from it.
    /// </summary>
    public MapController OwningMap
    {
        get
        {
            return m_OwningMap;
        }
        set
        {
            if (!m_Spawned)
            {
                m_OwningMap = value;
            }
        }
    }

    /// <summary>
    /// Locked the same way as OwningMap; supplies the light wall nodes that are investigated and
    /// cleans up walls on destroyed cells.
    /// </summary>
    public ProgJetController PlayerProgJet
    {
        get
        {
            return m_PlayerProgJet;
        }
        set
        {
            if (!m_Spawned)
            {
                m_PlayerProgJet = value;
            }
        }
    }

    /// <summary>
    /// The getter returns the stored suffix, not what was assigned: setting [A, B, C] on B stores
    /// only [C], and a list that does not contain this guardian stores an empty array.
    /// </summary>
    public System.Collections.Generic.IEnumerable<GuardianController> MapGuardians
    {
        get
        {
            return m_NextGuardians;
        }
        set
        {
            if (!m_Spawned)
            {
                m_NextGuardians = value.SkipWhile(Item => !Item.Equals(this)).Skip(1).ToArray();
            }
        }
    }

    private MapController m_OwningMap;
    private ProgJetController m_PlayerProgJet;
    private GuardianController[] m_NextGuardians;

    /// <summary>
    /// Set once by SpawnAt and never reset in this class; it blocks the three setters above and any
    /// second spawn.
    /// </summary>
    private bool m_Spawned;
    private CollisionSensor m_CollisionSensor;
    /// <summary>
    /// Handle of the running loop so StopIA can end it; null when no loop is running.
    /// </summary>
    private Coroutine m_IACoroutine;
    /// <summary>
    /// Collider last reported by the sensor this frame; a non-null value aborts the movement in the
    /// GoTo states.
    /// </summary>
    private Collider m_CollisionRisk;

    /// <summary>
    /// Returns false and changes nothing if there is no map, the guardian is already spawned, its
    /// GameObject is already active, or there is no Setup. Otherwise it converts a map-local point
    /// to world space, levels the rotation and starts the loop.
    /// </summary>
    public bool SpawnAt(Vector3 RelativePositionOnMap)
    {
        if (m_OwningMap == null || m_Spawned || gameObject.activeSelf || Setup == null) return false;

        m_Spawned = true;
        transform.position = m_OwningMap.transform.TransformPoint(RelativePositionOnMap);
        transform.localEulerAngles = Vector3.zero;
        // Activation has to come before StartCoroutine, because Unity cannot start a coroutine on
        // an inactive object.
        gameObject.SetActive(true);
        m_IACoroutine = StartCoroutine(IA_Coroutine());
        return true;
    }

    /// <summary>
    /// Halts the loop wherever it is, leaving the position and spot settings as they are. m_Spawned
    /// stays true, so SpawnAt cannot restart it. Repeated calls do nothing.
    /// </summary>
    public void StopIA()
    {
        if (m_IACoroutine != null)
        {
            StopCoroutine(m_IACoroutine);
            m_IACoroutine = null;
        }
    }

    /// <summary>
    /// The Wandering_ and Investigating_ states share the same rotate and go handlers; they differ
    /// only in which target they use and which state follows.
    /// </summary>
    private enum IAState
    {
        ScanningArea,
        Wandering_SearchingTargetPosition,
        Wandering_RotateTowardsTargetPosition,
        Wandering_GoToTargetPosition,
        Investigating_RotateTowardsTargetPosition,
        Investigating_GoToTargetPosition,
        AttackArea,
    }

    private IEnumerator IA_Coroutine()
    {
        Bounds MapBounds = new Bounds();
        {
            // Map size in world units is the cell count times the cell size; for example, 20 cells
            // of size 2 give 40 units, centred on the map transform, so x spans ±20.
            var Width = m_OwningMap.MapSetup.Width * m_OwningMap.MapCellSet.Size;
            var Height = m_OwningMap.MapSetup.Height * m_OwningMap.MapCellSet.Size;
            MapBounds.SetMinMax(new Vector3(m_OwningMap.transform.position.x - 0.5f * Width, 0.0f, m_OwningMap.transform.position.z - 0.5f * Height),
            new Vector3(m_OwningMap.transform.position.x + 0.5f * Width, m_OwningMap.MapCellSet.BorderFlySafeHeight, m_OwningMap.transform.position.z + 0.5f * Height));
        }

        Bounds SafeMapBounds = new Bounds();
        {
            // The square root term reduces to 2 × Size, so the inset is SafeRadius plus two cell
            // sizes; for example, SafeRadius 3 and Size 2 give 7.
            var SafeDistance = SafeRadius + Mathf.Sqrt(2.0f * m_OwningMap.MapCellSet.Size * (2.0f * m_OwningMap.MapCellSet.Size));
            // Wandering targets are drawn from this box: the map box shrunk by SafeDistance on
            // each x and z side.
            SafeMapBounds.SetMinMax(new Vector3(MapBounds.min.x + SafeDistance, 0.0f, MapBounds.min.z + SafeDistance),
            new Vector3(MapBounds.max.x - SafeDistance, m_OwningMap.MapCellSet.BorderFlySafeHeight, MapBounds.max.z - SafeDistance));
        }

        // Flies straight along the heading set by SpawnAt at full forward speed until the guardian
        // is over a cell that is neither empty of a map cell nor a border.
        while (true)
        {
            yield return null;

            MapController.MapCell Cell;
            bool IsGoodCell = m_OwningMap.IsOverCell(transform.position, out Cell)
                && Cell.Type != CellType.DefaultBorder
                && Cell.Type != CellType.SpecialBorder;
            if (IsGoodCell)
            {
                break;
            }

            transform.position += transform.forward * Setup.MaximumForwardSpeed * Time.deltaTime;
        }

        {
            // Keeps flying until the horizontal distance from the entry point exceeds SafeRadius,
            // so the climb starts clear of the border.
            Vector3 EnterPosition = transform.position;
            EnterPosition.y = 0.0f;
            while (true)
            {
                yield return null;

                Vector3 CurrentPosition = transform.position;
                CurrentPosition.y = 0.0f;

                if ((CurrentPosition - EnterPosition).magnitude > SafeRadius)
                {
                    break;
                }

                transform.position += transform.forward * Setup.MaximumForwardSpeed * Time.deltaTime;
            }
        }
        {
            // The climb aims 1.5 cells ahead at cruising height. The smooth time is the distance
            // divided by the vertical speed cap, and the unit direction is used as the starting
            // velocity for SmoothDamp.
            var TargetPosition = transform.position + 1.5f * transform.forward * m_OwningMap.MapCellSet.Size;
            TargetPosition.y = OverMapFlyHeight;
            Vector3 Velocity = TargetPosition - transform.position;
            float SmoothTime = Velocity.magnitude / Setup.MaximumVerticalSpeed;
            Velocity.Normalize();
            while (true)
            {
                yield return null;

                // Only height is tested, so the horizontal move may stop short of TargetPosition;
                // the lines after the loop snap y exactly.
                if (Mathf.Abs(transform.position.y - OverMapFlyHeight) < 0.05f)
                {
                    break;
                }

                transform.position = Vector3.SmoothDamp(transform.position, TargetPosition, ref Velocity, SmoothTime, Setup.MaximumVerticalSpeed);
            }
            TargetPosition = transform.position;
            TargetPosition.y = OverMapFlyHeight;
            transform.position = TargetPosition;
        }

        // Each case runs over several frames and leaves by changing CurrentState; the outer switch
        // then picks the next case.
        IAState CurrentState = IAState.ScanningArea;
        Vector3 Wandering_TargetPosition = transform.position;
        Vector3 Investigating_TargetPosition = transform.position;
        // Column 0 holds each spot's angle at the start of a sweep and column 1 its random goal;
        // the buffers are reused for every sweep.
        float[,] ScanningArea_YawTarget = new float[Spots.Length, 2];
        float[,] ScanningArea_PitchTarget = new float[Spots.Length, 2];

        while (true)
        {
            switch (CurrentState)
            {
                case IAState.ScanningArea:
                {
                    // Comparing against StartState lets the nested loops stop as soon as a branch
                    // switches state.
                    var StartState = CurrentState;
                    var NextState = IAState.Wandering_SearchingTargetPosition;

                    foreach (var S in Spots)
                    {
                        S.LightIntensity = 1.0f;
                    }

                    // Picks 3 to 6 steps (the integer maximum is exclusive). Each step does 3 to 6
                    // sweeps and a light wall check, then a turn of about 360/StepCount degrees.
                    // One turn direction is used for the whole scan, so for 4 steps each turn is
                    // 72 to 108 degrees.
                    int StepCount = UnityEngine.Random.Range(3, 7);
                    bool PositiveDeltaAngle = (UnityEngine.Random.value < 0.5f);
                    for (int StepIndex = 0; CurrentState == StartState && StepIndex < StepCount; ++StepIndex)
                    {
                        int RemainingScans = UnityEngine.Random.Range(3, 7);
                        while (CurrentState == StartState && RemainingScans > 0)
                        {
                            float AccumulatedTime = 0.0f;
                            // Each sweep lasts 1.5 to 2.5 s and moves every spot toward a yaw goal
                            // in [-1, 1] and a pitch goal in [-1, 0], in SpotController's own
                            // units.
                            float MaximumTime = UnityEngine.Random.Range(1.5f, 2.5f);
                            for (int Index = 0; Index < Spots.Length; ++Index)
                            {
                                ScanningArea_YawTarget[Index, 0] = Spots[Index].YawAngle;
                                ScanningArea_YawTarget[Index, 1] = UnityEngine.Random.Range(-1.0f, 1.0f);

                                ScanningArea_PitchTarget[Index, 0] = Spots[Index].PitchAngle;
                                ScanningArea_PitchTarget[Index, 1] = UnityEngine.Random.Range(-1.0f, 0.0f);
                            }
                            while (CurrentState == StartState && AccumulatedTime < MaximumTime)
                            {
                                yield return null;

                                AccumulatedTime += Time.deltaTime;
                                // InverseLerp clamps t to [0, 1], so an overshooting final frame
                                // lands exactly on the goal angles.
                                float t = Mathf.InverseLerp(0.0f, MaximumTime, AccumulatedTime);
                                for (int Index = 0; Index < Spots.Length; ++Index)
                                {
                                    Spots[Index].YawAngle = Mathf.Lerp(ScanningArea_YawTarget[Index, 0], ScanningArea_YawTarget[Index, 1], t);
                                    Spots[Index].PitchAngle = Mathf.Lerp(ScanningArea_PitchTarget[Index, 0], ScanningArea_PitchTarget[Index, 1], t);
                                }
                            }

                            RemainingScans -= 1;
                        }

                        if (CurrentState == StartState)
                        {
                            Transform BestLightWall = null;
                            float BestDistance = -1.0f;
                            // Keeps the node farthest from the guardian among those within
                            // LightWallDetectionRadius horizontally; on equal distances the
                            // earlier node wins.
                            foreach (var N in m_PlayerProgJet.LightWallNodes)
                            {
                                Vector3 D = N.transform.position - transform.position;
                                D.y = 0.0f;
                                float Distance = D.magnitude;
                                if (Distance <= Setup.LightWallDetectionRadius)
                                {
                                    if (BestLightWall == null || Distance > BestDistance)
                                    {
                                        BestLightWall = N;
                                        BestDistance = Distance;
                                    }
                                }
                            }

                            yield return null;

                            if (BestLightWall != null)
                            {
                                Investigating_TargetPosition = BestLightWall.transform.position;
                                // The target keeps the current flight height, so the later
                                // approach stays level.
                                Investigating_TargetPosition.y = transform.position.y;
                                // This state change makes the step and sweep loops exit and skips
                                // the turn.
                                CurrentState = IAState.Investigating_RotateTowardsTargetPosition;
                            }
                            else
                            {
                                float DeltaAngle = (360.0f / StepCount) * UnityEngine.Random.Range(0.8f, 1.2f);
                                float StartAngle = transform.eulerAngles.y;
                                float EndAngle = PositiveDeltaAngle ? (StartAngle + DeltaAngle) : (StartAngle - DeltaAngle);
                                float AccumulatedTime = 0.0f;
                                // The turn runs at 75–100% of MaximumRotationSpeed; for example, a
                                // 90 degree turn at speed 60 with factor 0.75 takes 2 s.
                                float MaximumTime = DeltaAngle / (Setup.MaximumRotationSpeed * UnityEngine.Random.Range(0.75f, 1.0f));
                                while (AccumulatedTime < MaximumTime)
                                {
                                    yield return null;

                                    AccumulatedTime += Time.deltaTime;
                                    // Plain Lerp on raw degrees, so the guardian turns through the
                                    // full DeltaAngle in the chosen direction even when EndAngle
                                    // passes 0 or 360.
                                    float Angle = Mathf.Lerp(StartAngle, EndAngle, Mathf.InverseLerp(0.0f, MaximumTime, AccumulatedTime));
                                    transform.eulerAngles = new Vector3(0.0f, Angle, 0.0f);
                                }
                            }
                        }
                    }

                    // Reached unchanged only when no step found a light wall; the guardian then
                    // goes wandering.
                    if (CurrentState == StartState)
                    {
                        CurrentState = NextState;
                    }
                }
                // Spots are switched off and centred unless the next state is investigating, in
                // which case they stay lit to track the target.
                if (CurrentState != IAState.Investigating_RotateTowardsTargetPosition)
                {
                    foreach (var S in Spots)
                    {
                        S.LightIntensity = 0.0f;
                        S.YawAngle = 0.0f;
                        S.PitchAngle = 0.0f;
                    }
                }
                break;

                case IAState.Wandering_SearchingTargetPosition:
                {
                    // Candidates closer than 20% of the inset box diagonal (y extent included) are
                    // rejected. One candidate is tried per frame until one is far enough away.
                    float MinimumDistance = SafeMapBounds.size.magnitude * 0.2f;
                    var StartState = CurrentState;
                    while (CurrentState == StartState)
                    {
                        yield return null;

                        // The target keeps the current height so the flight to it stays level.
                        Wandering_TargetPosition = new Vector3(
                            UnityEngine.Random.Range(SafeMapBounds.min.x, SafeMapBounds.max.x),
                            transform.position.y,
                            UnityEngine.Random.Range(SafeMapBounds.min.z, SafeMapBounds.max.z));

                        if ((Wandering_TargetPosition - transform.position).magnitude >= MinimumDistance)
                        {
                            CurrentState = IAState.Wandering_RotateTowardsTargetPosition;
                        }
                    }
                }
                break;

                case IAState.Wandering_RotateTowardsTargetPosition:
                case IAState.Investigating_RotateTowardsTargetPosition:
                {
                    var TargetPosition = CurrentState == IAState.Wandering_RotateTowardsTargetPosition
                        ? Wandering_TargetPosition
                        : Investigating_TargetPosition;
                    // A new random turn speed, between the setup minimum and maximum, is drawn
                    // each time a rotation starts.
                    float RotationSpeed = UnityEngine.Random.Range(Setup.MinimumRotationSpeed, Setup.MaximumRotationSpeed);
                    Vector3 Direction = TargetPosition - transform.position;
                    Direction.y = 0.0f;
                    Direction.Normalize();
                    var StartState = CurrentState;
                    while (CurrentState == StartState)
                    {
                        yield return null;

                        var TargetRotation = Quaternion.LookRotation(Direction, Vector3.up);
                        var PreviousEulers = transform.eulerAngles;
                        // RotateTowards turns at most RotationSpeed × deltaTime degrees per frame.
                        // Rotation counts as finished once the Euler angles stop changing between
                        // frames.
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, TargetRotation, RotationSpeed * Time.deltaTime);

                        if (transform.eulerAngles.Equals(PreviousEulers))
                        {
                            CurrentState = CurrentState == IAState.Wandering_RotateTowardsTargetPosition
                                ? IAState.Wandering_GoToTargetPosition
                                : IAState.Investigating_GoToTargetPosition;
                        }
                        else if (CurrentState == IAState.Investigating_RotateTowardsTargetPosition)
                        {
                            // While turning toward an investigation target, every spot is kept
                            // aimed at it.
                            foreach (var S in Spots)
                            {
                                S.LookAt(TargetPosition);
                            }
                        }
                    }

                    // Snaps the heading exactly onto the target once rotation has stalled.
                    transform.LookAt(TargetPosition, Vector3.up);
                }
                break;

                case IAState.Wandering_GoToTargetPosition:
                case IAState.Investigating_GoToTargetPosition:
                {
                    var TargetPosition = CurrentState == IAState.Wandering_GoToTargetPosition
                        ? Wandering_TargetPosition
                        : Investigating_TargetPosition;
                    // Same setup as the climb: the smooth time is the distance divided by the
                    // forward speed cap, and the unit direction is the starting velocity.
                    Vector3 Velocity = TargetPosition - transform.position;
                    float SmoothTime = Velocity.magnitude / Setup.MaximumForwardSpeed;
                    Velocity.Normalize();
                    var StartState = CurrentState;
                    while (CurrentState == StartState)
                    {
                        yield return null;

                        float Distance = Setup.MaximumForwardSpeed * Time.deltaTime;
                        // Arrival means the target is within one frame's maximum travel. Wandering
                        // always goes back to scanning, while investigating picks scanning or
                        // attack with equal odds, since ?: binds looser than ||.
                        if ((TargetPosition - transform.position).magnitude < Distance)
                        {
                            CurrentState = CurrentState == IAState.Wandering_GoToTargetPosition || UnityEngine.Random.value < 0.5f
                                ? IAState.ScanningArea
                                : IAState.AttackArea;
                        }
                        else if (m_CollisionRisk != null)
                        {
                            // A collision risk cuts the move short. Wandering picks scanning or a
                            // new target, and investigating picks scanning or an attack at the
                            // current spot, each with even odds.
                            CurrentState = CurrentState == IAState.Wandering_GoToTargetPosition
                                ? (UnityEngine.Random.value < 0.5f ? IAState.ScanningArea : IAState.Wandering_SearchingTargetPosition)
                                : (UnityEngine.Random.value < 0.5f ? IAState.ScanningArea : IAState.AttackArea);
                        }
                        else
                        {
                            transform.position = Vector3.SmoothDamp(transform.position, TargetPosition, ref Velocity, SmoothTime, Setup.MaximumForwardSpeed);

                            if (CurrentState == IAState.Investigating_GoToTargetPosition)
                            {
                                foreach (var S in Spots)
                                {
                                    S.LookAt(TargetPosition);
                                }
                            }
                        }
                    }
                }
                // Spots are reset after every GoTo phase, whatever state comes next.
                foreach (var S in Spots)
                {
                    S.LightIntensity = 0.0f;
                    S.YawAngle = 0.0f;
                    S.PitchAngle = 0.0f;
                }
                break;

                case IAState.AttackArea:
                // Step 0 dives straight down to y = 0 with smooth time 1.5. Step 1 climbs back to
                // OverMapFlyHeight with smooth time 4. There is no speed cap, and x and z are
                // unchanged.
                for (int AttackStep = 0; AttackStep < 2; ++AttackStep)
                {
                    Vector3 TargetPosition = transform.position;
                    TargetPosition.y = AttackStep == 0 ? 0.0f : OverMapFlyHeight;
                    Vector3 Velocity = TargetPosition - transform.position;
                    float SmoothTime = AttackStep == 0 ? 1.5f : 4.0f;
                    Velocity.Normalize();

                    while (true)
                    {
                        yield return null;

                        if (Mathf.Abs(transform.position.y - TargetPosition.y) < 0.05f)
                        {
                            break;
                        }

                        transform.position = Vector3.SmoothDamp(transform.position, TargetPosition, ref Velocity, SmoothTime);
                    }

                    //correct position
                    transform.position = TargetPosition;

                    //trigger destroy
                    if (AttackStep == 0)
                    {
                        // Waits one frame after landing before reading the cell under the
                        // guardian.
                        yield return null;

                        MapController.MapCell TargetedCell;
                        if (m_OwningMap.IsOverCell(transform.position, out TargetedCell))
                        {
                            // Attacks over empty or border cells destroy nothing.
                            switch (TargetedCell.Type)
                            {
                                case CellType.None:
                                case CellType.DefaultBorder:
                                case CellType.SpecialBorder:
                                break;

                                default:
                                {
                                    var CellsToDestroy = new System.Collections.Generic.List<CellPosition>();
                                    var CP = TargetedCell.Position;
                                    CellsToDestroy.Add(CP);
                                    CellPosition CenterPosition = CP;

                                    // Walks outward from the hit cell in a square spiral: legs
                                    // along +iz, +ix, -iz and -ix, with leg length growing after
                                    // every second leg (1, 1, 2, 2, 3, 3, …). Each cell is visited
                                    // once. A cell is added when its centre lies within
                                    // AttackRadius plus half a cell of the guardian and it is
                                    // neither empty nor a border. The spiral stops after a round
                                    // of four legs adds nothing.
                                    int MaximumSize = 1;
                                    while (true)
                                    {
                                        int Loops = 4;
                                        bool FinishLoop = false;

                                        for (int LoopIndex = 0; LoopIndex < Loops; ++LoopIndex)
                                        {
                                            for (int Step = 0; Step < MaximumSize; ++Step)
                                            {
                                                switch (LoopIndex)
                                                {
                                                    case 0: ++CenterPosition.iz; break;
                                                    case 1: ++CenterPosition.ix; break;
                                                    case 2: --CenterPosition.iz; break;
                                                    case 3: --CenterPosition.ix; break;
                                                }

                                                // The map's cell API takes the row-like iz before
                                                // ix.
                                                Vector3 Position = m_OwningMap.GetCellPosition(CenterPosition.iz, CenterPosition.ix);
                                                if ((Position - transform.position).magnitude < Setup.AttackRadius + m_OwningMap.MapCellSet.Size * 0.5f)
                                                {
                                                    switch (m_OwningMap.GetCellType(CenterPosition.iz, CenterPosition.ix))
                                                    {
                                                        case CellType.None:
                                                        case CellType.DefaultBorder:
                                                        case CellType.SpecialBorder:
                                                        continue;
                                                    }

                                                    FinishLoop = true;
                                                    CellsToDestroy.Add(CenterPosition);
                                                }
                                            }

                                            if (LoopIndex % 2 == 1)
                                            {
                                                ++MaximumSize;
                                            }
                                        }

                                        if (!FinishLoop)
                                        {
                                            break;
                                        }
                                    }

                                    // Ground is destroyed first, then the player jet clears light
                                    // walls on the same cells.
                                    foreach (var C in CellsToDestroy)
                                    {
                                        m_OwningMap.DestroyCellGround(C.iz, C.ix);
                                    }

                                    m_PlayerProgJet.CleanupLightWall(CellsToDestroy);
                                }
                                break;
                            }
                        }
                    }
                }

                // Every attack, including one over a non-destroyable cell, returns to scanning.
                CurrentState = IAState.ScanningArea;
                break;
            }
        }
    }

    /// <summary>
    /// Only the collider is kept; because Awake follows Stay events only, this fires for each
    /// ongoing contact.
    /// </summary>
    private void OnCollisionSensor(CollisionSensor Sensor, CollisionSensor.EventType EventType, Collider Collider)
    {
        m_CollisionRisk = Collider;
    }

    /// <summary>
    /// Hides the guardian until SpawnAt activates it, then hooks the first CollisionSensor found on
    /// this object or its children. A sensor must exist, or the subscription line throws.
    /// </summary>
    private void Awake()
    {
        m_Spawned = false;
        gameObject.SetActive(false);
        m_CollisionSensor = GetComponentInChildren<CollisionSensor>();
        m_CollisionSensor.OnCollision += OnCollisionSensor;
        m_CollisionSensor.EventTypesToFollow = CollisionSensor.EventType.Stay;
    }

    /// <summary>
    /// Clearing after the coroutine has resumed this frame limits m_CollisionRisk to contacts
    /// reported during the current frame.
    /// </summary>
    private void LateUpdate()
    {
        m_CollisionRisk = null;
    }
}
