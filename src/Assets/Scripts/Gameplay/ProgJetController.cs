/*
 * Drives one grid-bound jet. SpawnAt places it on a free cell of its owning MapController, and
 * each MoveForward call advances it by speed times frame time. At each cell boundary it applies a
 * queued turn, leaves a light-wall object on the cell it exits and raises cell exit and enter
 * events. The wall Transforms and their cells are kept in two parallel lists, oldest first, which
 * RemoveFirstLightWall and CleanupLightWall trim from the front. A single coroutine ramps speed
 * between the setup minimum and a boosted value, and UpdateCamera makes a detached pursuit camera
 * follow.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgJetController : MonoBehaviour
{
    public GameObject ForwardTrailPrefab;

    public GameObject TurnRightTrailPrefab;

    public GameObject TurnLeftTrailPrefab;

    public Transform AnimatedTrail;

    public float MinimumAnimatedTrailScaleZ;

    public float MaximumAnimatedTrailScaleZ;

    public ProgJetSetup Setup;

    public Transform TurnIndicatorNode;

    public SpriteRenderer TurnLeftIcon;

    public SpriteRenderer TurnRightIcon;

    public float PassiveTurnIconAlpha;

    public float ActivatedTurnIconAlpha;

    public Camera PursuitCamera;

    public Transform PursuitCameraPosition;

    public Transform PursuitCameraTarget;

    /// <summary>
    /// Assignments after a successful SpawnAt are ignored, so the jet keeps reporting to the map it
    /// was placed on.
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
    /// Falls back to 0 when no Setup is assigned; this is the floor the CurrentForwardSpeed setter
    /// clamps to.
    /// </summary>
    public float MinimumForwardSpeed
    {
        get
        {
            return Setup != null ? Setup.MinimumForwarSpeed : 0f;
        }
    }

    /// <summary>
    /// Writes below MinimumForwardSpeed are raised to it: with a minimum of 10, assigning 4 stores
    /// 10. The boost coroutine writes the field directly and bypasses this clamp.
    /// </summary>
    public float CurrentForwardSpeed
    {
        get
        {
            return m_CurrentSpeed;
        }
        set
        {
            m_CurrentSpeed = Mathf.Max(MinimumForwardSpeed, value);
        }
    }

    /// <summary>
    /// Read-only views of the parallel wall lists; both are null until SpawnAt creates them.
    /// </summary>
    public IEnumerable<Transform> LightWallNodes
    {
        get
        {
            return m_LightWallNodes;
        }
    }

    public IEnumerable<CellPosition> LightWallPositions
    {
        get
        {
            return m_LightWallPositions;
        }
    }

    /// <summary>
    /// Succeeds only when a map is set, the jet has not spawned, its GameObject is still inactive
    /// (Awake deactivates it), Setup is assigned, and both the start cell and the cell ahead in
    /// StartingOrientation are free. In every other case it returns false and changes nothing.
    /// </summary>
    public bool SpawnAt(int StartingCellIndexZ, int StartingCellIndexX, Orientation StartingOrientation)
    {
        if (m_OwningMap == null || m_Spawned || gameObject.activeSelf || !m_OwningMap.CellIsFree(StartingCellIndexZ, StartingCellIndexX) || !m_OwningMap.CellIsFree(StartingOrientation.GetDestinationZ(StartingCellIndexZ), StartingOrientation.GetDestinationX(StartingCellIndexX)) || Setup == null)
        {
            return false;
        }
        m_Spawned = true;
        m_CellIndexZ = StartingCellIndexZ;
        m_CellIndexX = StartingCellIndexX;
        m_Orientation = StartingOrientation;
        transform.localEulerAngles = m_Orientation.GetEulerAngles();
        m_CurrentSpeed = Setup.MinimumForwarSpeed;
        // Setting the field to Leftward first makes the None assignment below count as a change.
        // The setter therefore runs and resets both turn icons to their passive alpha.
        m_CurrentTurnQuery = TurnDirection.Leftward;
        CurrentTurnQuery = TurnDirection.None;
        // Places the jet and sizes its trail and indicator before the object becomes visible.
        UpdatePosition();
        gameObject.SetActive(true);
        m_LightWallNodes = new List<Transform>();
        m_LightWallPositions = new List<CellPosition>();
        // Only the entering event fires for the start cell; no wall is created until the jet
        // leaves it.
        if (OnCellEntering != null)
        {
            OnCellEntering(m_CellIndexZ, m_CellIndexX);
        }
        return true;
    }

    /// <summary>
    /// Signature of the cell events: grid index along Z, then along X.
    /// </summary>
    public delegate void OnCellChangingMethod(int iz, int ix);

    /// <summary>
    /// Returns false when the jet is not spawned, when speed is negative, or when it runs into an
    /// occupied cell during this step. Returns true after a normal advance.
    /// </summary>
    public bool MoveForward()
    {
        if (!m_Spawned || m_CurrentSpeed < 0f)
        {
            return false;
        }
        float size = m_OwningMap.MapCellSet.Size;
        // One frame's distance may span several cells, so each loop pass handles one boundary
        // crossing until the distance is used up.
        float distanceToTravel = m_CurrentSpeed * Time.deltaTime;
        while (distanceToTravel > 0f)
        {
            // m_InnerCellProgress is the fraction of the current cell already covered. With cell
            // size 2, progress 0.25 and 0.4 to travel, 1.5 remains to the next node, so progress
            // becomes 0.25 + 0.4 / 2 = 0.45 and the loop ends.
            float distanceToNextNode = (1f - m_InnerCellProgress) * size;
            if (distanceToTravel <= distanceToNextNode)
            {
                m_InnerCellProgress = Mathf.Repeat(m_InnerCellProgress + distanceToTravel / size, 1f);
                break;
            }
            // The jet reaches the next node here. The pre-turn orientation is kept so a collision
            // can restore it and so the wall left on this cell faces the way the jet entered it.
            Orientation orientationBackup = m_Orientation;
            GameObject lightWallPrefab = ForwardTrailPrefab;
            Orientation lightWallOrientation = m_Orientation;
            if (CurrentTurnQuery != TurnDirection.None)
            {
                lightWallPrefab = CurrentTurnQuery == TurnDirection.Leftward ? TurnLeftTrailPrefab : TurnRightTrailPrefab;
                // Adding the turn's -1 or +1 steps through the four orientations, and the +4 keeps
                // the sum non-negative before the modulo. North (0) turning left gives (0 - 1 + 4)
                // % 4 = 3, West; West turning right gives (3 + 1 + 4) % 4 = 0, North.
                m_Orientation = (Orientation)(((int)m_Orientation + (int)CurrentTurnQuery + 4) % 4);
                transform.localEulerAngles = m_Orientation.GetEulerAngles();
                // A queued turn is consumed at the first node it reaches.
                CurrentTurnQuery = TurnDirection.None;
                distanceToTravel = Mathf.Max(0f, distanceToTravel - size + distanceToNextNode);
                m_InnerCellProgress = 0f;
            }
            else
            {
                distanceToTravel -= distanceToNextNode;
                m_InnerCellProgress = 0f;
            }
            int cellDestinationZ = m_Orientation.GetDestinationZ(m_CellIndexZ);
            int cellDestinationX = m_Orientation.GetDestinationX(m_CellIndexX);
            // On a collision the turn is undone and OnDestroy fires. Progress was already reset to
            // 0, so the jet is drawn at its current cell's position, and no wall or cell event is
            // produced for this crossing.
            if (!m_OwningMap.CellIsFree(cellDestinationZ, cellDestinationX))
            {
                m_Orientation = orientationBackup;
                transform.localEulerAngles = m_Orientation.GetEulerAngles();
                UpdatePosition();
                if (OnDestroy != null)
                {
                    OnDestroy();
                }
                return false;
            }
            // The wall goes on the cell being left, not the one being entered, and is parented to
            // the map so it stays behind as the jet moves on.
            GameObject newTrail = Object.Instantiate(lightWallPrefab);
            newTrail.name = string.Format("Light Wall[{0},{1}]", m_CellIndexZ, m_CellIndexX);
            newTrail.transform.parent = m_OwningMap.transform;
            newTrail.transform.position = m_OwningMap.GetCellPosition(m_CellIndexZ, m_CellIndexX);
            newTrail.transform.localEulerAngles = lightWallOrientation.GetEulerAngles();
            // Registers the wall with the map for this cell; RemoveFirstLightWall later clears the
            // same cell by passing null.
            m_OwningMap.UpdateLightWallOnCell(m_CellIndexZ, m_CellIndexX, newTrail.transform);
            // Only the oldest wall shows its "Starting Point" child; RemoveFirstLightWall moves
            // that marker to the next wall.
            if (m_LightWallNodes.Count == 0)
            {
                Transform startingPoint = newTrail.transform.Find("Starting Point");
                if (startingPoint != null)
                {
                    startingPoint.gameObject.SetActive(true);
                }
            }
            // Both lists are appended together, so index i in each refers to the same wall, with
            // the oldest at 0.
            m_LightWallNodes.Add(newTrail.transform);
            m_LightWallPositions.Add(new CellPosition(m_CellIndexZ, m_CellIndexX));
            // The exit event fires for the old cell before the indices change; the enter event
            // then fires for the new cell.
            if (OnCellExiting != null)
            {
                OnCellExiting(m_CellIndexZ, m_CellIndexX);
            }
            m_CellIndexZ = cellDestinationZ;
            m_CellIndexX = cellDestinationX;
            if (OnCellEntering != null)
            {
                OnCellEntering(cellDestinationZ, cellDestinationX);
            }
        }
        // Runs once per call, after all crossings, using the final cell and progress.
        UpdatePosition();
        return true;
    }

    /// <summary>
    /// Holds at most one pending turn. Requesting the opposite of a queued turn cancels it
    /// (Leftward queued, then Rightward, gives None), and repeating the same direction changes
    /// nothing. On a change, the matching icon gets ActivatedTurnIconAlpha and the other gets
    /// PassiveTurnIconAlpha.
    /// </summary>
    public TurnDirection CurrentTurnQuery
    {
        get
        {
            return m_CurrentTurnQuery;
        }
        set
        {
            if (value != TurnDirection.None && m_CurrentTurnQuery != TurnDirection.None && value != m_CurrentTurnQuery)
            {
                value = TurnDirection.None;
            }
            if (value != m_CurrentTurnQuery)
            {
                m_CurrentTurnQuery = value;
                Color color = TurnLeftIcon.color;
                color.a = m_CurrentTurnQuery == TurnDirection.Leftward ? ActivatedTurnIconAlpha : PassiveTurnIconAlpha;
                TurnLeftIcon.color = color;
                color = TurnRightIcon.color;
                color.a = m_CurrentTurnQuery == TurnDirection.Rightward ? ActivatedTurnIconAlpha : PassiveTurnIconAlpha;
                TurnRightIcon.color = color;
            }
        }
    }

    /// <summary>
    /// On the first call the camera is unparented and snapped to PursuitCameraPosition; later calls
    /// move it toward that point with Vector3.SmoothDamp. Every call turns it to face
    /// PursuitCameraTarget.
    /// </summary>
    public void UpdateCamera()
    {
        if (PursuitCamera.transform.parent != null)
        {
            PursuitCamera.transform.parent = null;
            PursuitCamera.transform.position = PursuitCameraPosition.position;
        }
        else
        {
            Vector3 from = PursuitCamera.transform.position;
            Vector3 to = PursuitCameraPosition.position;
            Vector3 velocity = (to - from).normalized;
            PursuitCamera.transform.position = Vector3.SmoothDamp(from, to, ref velocity, Time.deltaTime);
        }
        PursuitCamera.transform.LookAt(PursuitCameraTarget.position);
    }

    /// <summary>
    /// Always leaves at least one wall, returning false when there is one or none. Otherwise it
    /// destroys the oldest wall object, clears its map cell and drops index 0 from both lists so
    /// they stay aligned.
    /// </summary>
    public bool RemoveFirstLightWall()
    {
        if (m_LightWallNodes.Count <= 1)
        {
            return false;
        }
        Destroy(m_LightWallNodes[0].gameObject);
        m_OwningMap.UpdateLightWallOnCell(m_LightWallPositions[0].iz, m_LightWallPositions[0].ix, null);
        m_LightWallNodes.RemoveAt(0);
        m_LightWallPositions.RemoveAt(0);
        if (m_LightWallNodes.Count > 0)
        {
            Transform startingPoint = m_LightWallNodes[0].transform.Find("Starting Point");
            if (startingPoint != null)
            {
                startingPoint.gameObject.SetActive(true);
            }
        }
        return true;
    }

    /// <summary>
    /// Removes walls from the oldest end up to and including the newest one whose cell is in
    /// LostCellPositions. Cells not in the trail give IndexOf -1 and are ignored, so empty or
    /// unrelated input removes nothing. Lost cells at trail indices 1 and 3 ask for 4 removals, but
    /// RemoveFirstLightWall stops early to keep one wall.
    /// </summary>
    public void CleanupLightWall(IEnumerable<CellPosition> LostCellPositions)
    {
        int indexNewTail = -1;
        foreach (CellPosition cp in LostCellPositions)
        {
            int index = m_LightWallPositions.IndexOf(cp);
            if (index > indexNewTail)
            {
                indexNewTail = index;
            }
        }
        for (int nLightWallsToRemove = indexNewTail + 1; nLightWallsToRemove > 0; nLightWallsToRemove--)
        {
            if (!RemoveFirstLightWall())
            {
                break;
            }
        }
    }

    /// <summary>
    /// Stopping any running ramp first keeps a single coroutine writing the speed. The ramp runs
    /// from the minimum to the minimum times ForwardSpeedBoostMultiplier, taking 1 second over the
    /// full range.
    /// </summary>
    public void StartForwardSpeedBoost()
    {
        if (m_ForwardSpeedBoostCoroutine != null)
        {
            StopCoroutine(m_ForwardSpeedBoostCoroutine);
        }
        m_ForwardSpeedBoostCoroutine = StartCoroutine(ForwardSpeedBoostCoroutine(MinimumForwardSpeed, MinimumForwardSpeed * Setup.ForwardSpeedBoostMultiplier, 1f));
    }

    /// <summary>
    /// The same ramp in reverse, back down to the minimum speed.
    /// </summary>
    public void StopForwardSpeedBoost()
    {
        if (m_ForwardSpeedBoostCoroutine != null)
        {
            StopCoroutine(m_ForwardSpeedBoostCoroutine);
        }
        m_ForwardSpeedBoostCoroutine = StartCoroutine(ForwardSpeedBoostCoroutine(MinimumForwardSpeed * Setup.ForwardSpeedBoostMultiplier, MinimumForwardSpeed, 1f));
    }

    /// <summary>
    /// Places the jet m_InnerCellProgress of a cell ahead of its cell's position along its facing.
    /// It stretches AnimatedTrail's Z scale from the minimum to the maximum with that progress. It
    /// moves TurnIndicatorNode back by the same distance, which puts the indicator on the current
    /// cell's position.
    /// </summary>
    private void UpdatePosition()
    {
        float size = m_OwningMap.MapCellSet.Size;
        transform.position = m_OwningMap.GetCellPosition(m_CellIndexZ, m_CellIndexX) + transform.forward * Mathf.Lerp(0f, size, m_InnerCellProgress);
        Vector3 scale = AnimatedTrail.localScale;
        scale.z = Mathf.Lerp(MinimumAnimatedTrailScaleZ, MaximumAnimatedTrailScaleZ, m_InnerCellProgress);
        AnimatedTrail.localScale = scale;
        float indicatorDisplacement = -m_InnerCellProgress * size;
        TurnIndicatorNode.transform.position = transform.position + transform.forward * indicatorDisplacement;
    }

    /// <summary>
    /// Scales the ramp time by the share of the StartSpeed-to-EndSpeed range left from the current
    /// speed, so a ramp reversed midway keeps the same rate. With minimum 10, multiplier 2 and a
    /// stop at speed 15, time is 1 * 5 / 10 = 0.5 s and the rate is 5 / 0.5 = 10 per second,
    /// negated because 15 &gt; 10.
    /// </summary>
    private IEnumerator<YieldInstruction> ForwardSpeedBoostCoroutine(float StartSpeed, float EndSpeed, float TimeToReachNewSpeed)
    {
        TimeToReachNewSpeed *= Mathf.Abs(EndSpeed - m_CurrentSpeed) / Mathf.Abs(EndSpeed - StartSpeed);
        float SpeedDelta = Mathf.Abs(EndSpeed - m_CurrentSpeed) / TimeToReachNewSpeed;
        if (m_CurrentSpeed > EndSpeed)
        {
            SpeedDelta = -SpeedDelta;
        }
        float AccumulatedTime = 0f;
        while (AccumulatedTime < TimeToReachNewSpeed)
        {
            // Each step waits a frame first, so speed first changes on the frame after the ramp
            // starts.
            yield return null;
            AccumulatedTime += Time.deltaTime;
            m_CurrentSpeed += SpeedDelta * Time.deltaTime;
            // Stops early once speed passes EndSpeed in the direction of travel; the assignment
            // after the loop removes the overshoot.
            if (SpeedDelta >= 0f)
            {
                if (m_CurrentSpeed > EndSpeed)
                {
                    break;
                }
            }
            else
            {
                if (m_CurrentSpeed < EndSpeed)
                {
                    break;
                }
            }
        }
        // Ends exactly on EndSpeed and clears the handle so a later start or stop finds no running
        // ramp.
        m_CurrentSpeed = EndSpeed;
        m_ForwardSpeedBoostCoroutine = null;
    }

    public delegate void OnDestroyMethod();

    /// <summary>
    /// Raised with the cell the jet has just entered, including the start cell at spawn.
    /// </summary>
    public event OnCellChangingMethod OnCellEntering;

    /// <summary>
    /// Raised with the cell being left, after its wall has been placed and recorded.
    /// </summary>
    public event OnCellChangingMethod OnCellExiting;

    /// <summary>
    /// Raised when a move would enter an occupied cell.
    /// </summary>
    public event OnDestroyMethod OnDestroy;

    private MapController m_OwningMap;

    private bool m_Spawned;

    private Orientation m_Orientation;

    /// <summary>
    /// The grid indices stay -1 until SpawnAt sets them.
    /// </summary>
    private int m_CellIndexZ = -1;

    private int m_CellIndexX = -1;

    /// <summary>
    /// Fraction of the current cell covered toward the next node; Mathf.Repeat keeps it below 1.
    /// </summary>
    private float m_InnerCellProgress;

    private float m_CurrentSpeed;

    private TurnDirection m_CurrentTurnQuery;

    /// <summary>
    /// Walls left behind, oldest first and parallel to m_LightWallPositions; SpawnAt creates both
    /// lists.
    /// </summary>
    private List<Transform> m_LightWallNodes;

    private List<CellPosition> m_LightWallPositions;

    /// <summary>
    /// Handle of the running speed ramp, or null when none is running.
    /// </summary>
    private Coroutine m_ForwardSpeedBoostCoroutine;

    /// <summary>
    /// Hides the jet at load; SpawnAt requires the object to be inactive and activates it.
    /// </summary>
    private void Awake()
    {
        m_Spawned = false;
        gameObject.SetActive(false);
    }
}
