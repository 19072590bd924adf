/*
 * Runs the game from the menu to game over as a scene-wide singleton. On first use, StartGameParty
 * builds the action gauges, map and player jet; on every call it replaces the guardians, resets
 * score and time, and starts map generation. When generation finishes, its handler finds a spawn
 * cell, places the jet and guardians, and starts GamePartyCoroutine. Each frame, that coroutine
 * reads input, drains active gauges, moves the jet and adds to score and time, while the jet's
 * cell-entering event fills gauges and scores cells. The party ends through GameOver, either when
 * the jet is destroyed or when the Star gauge empties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameEngine : MonoBehaviour
{
    // Prefabs
    public ProgJetController PlayerProgJetPrefab;
    public GuardianController GuardianPrefab;
    public MapController MapPrefab;

    public Camera CameraForMenu;
    public Transform MenuBackdrop;
    public Transform WorldNode;
    public Transform MenuPanelUI;
    public Transform GamePanelUI;
    public GaugeController GaugePrefab;
    public Transform ActionContainer;
    public ActionDefinition[] ActionDefinitions;
    public Text ScoreUI;
    public Text TimeUI;

    public Transform GameOverPanelUI;
    public Text GameOverMessageUI;
    public Text GameOverScoreUI;
    public Text GameOverTimeUI;

    /// <summary>
    /// Returns the instance stored by Awake. If none exists, it logs an error but still returns
    /// null, so callers must not assume a value.
    /// </summary>
    public static GameEngine Instance
    {
        get
        {
            if (null == s_Instance)
            {
                Debug.LogError("Fatal error : none Game Engine !");
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Reloading the active scene discards every spawned object and this engine, so the new
    /// instance's Awake shows the menu again.
    /// </summary>
    public void ReturnToMainMenu()
    {
        // Restart the first scene
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Can be called again for a new party. Gauges, map and player jet are created only on the
    /// first call and reused afterwards, while guardians are destroyed and respawned every time.
    /// Gameplay starts only after the map reports that generation is done.
    /// </summary>
    public void StartGameParty()
    {
        // Activate game's panel
        MenuPanelUI.gameObject.SetActive(false);

        // Reset coroutine :
        if (null != m_GamePartyCoroutine)
        {
            StopCoroutine(m_GamePartyCoroutine);
            m_GamePartyCoroutine = null;
        }

        // Archieve references :
        if (null == m_ActionGauges)
        {
            m_ActionGauges = new Dictionary<CellType, GaugeController>();
            m_OrderedActionsGauges = new List<GaugeController>();
            m_ActionGaugeTypes = new List<CellType>();
            foreach (var ActionDefinition in ActionDefinitions)
            {
                // c_ActionKeyCodes holds two keys per action, so its length divided by two (9)
                // caps the number of gauges; any further definitions are skipped with an error.
                if (m_ActionGaugeTypes.Count == c_ActionKeyCodes.Length / 2)
                {
                    Debug.LogErrorFormat("Too many actions : more than {0} !", c_ActionKeyCodes.Length / 2);
                    break;
                }

                var XNewGaugeObject = GameObject.Instantiate(GaugePrefab.gameObject);
                XNewGaugeObject.name = string.Format("Action Gauge for {0}", ActionDefinition.CellType);
                XNewGaugeObject.transform.SetParent(ActionContainer.transform);

                var XNewGauge = XNewGaugeObject.GetComponent<GaugeController>();
                XNewGauge.GaugeSetup = ActionDefinition.GaugeSetup;
                // Labels gauges 1, 2, 3 and so on in definition order, matching the keys checked
                // in GamePartyCoroutine.
                XNewGauge.ActionTextContent = (m_ActionGauges.Count + 1).ToString();
                // Each CellType may appear only once in ActionDefinitions, because a duplicate key
                // makes Dictionary.Add throw. Each gauge and its type are added at the same index
                // in the two lists, and the coroutine relies on that pairing.
                m_ActionGauges.Add(ActionDefinition.CellType, XNewGauge);
                m_OrderedActionsGauges.Add(XNewGauge);
                m_ActionGaugeTypes.Add(ActionDefinition.CellType);
            }
            UpdateActionPositions();
        }

        if (null == m_CurrentMap)
        {
            // Create map
            var XNewMapObject = GameObject.Instantiate(MapPrefab.gameObject);
            XNewMapObject.name = "Current Map";
            XNewMapObject.transform.parent = WorldNode.transform;
            XNewMapObject.transform.localPosition = Vector3.zero;
            XNewMapObject.transform.localEulerAngles = Vector3.zero;
            m_CurrentMap = XNewMapObject.GetComponent<MapController>();
        }

        if (null == m_PlayerProgJet)
        {
            // Spawn Player Prog-Jet
            var XNewPlayerProgJetObject = GameObject.Instantiate(PlayerProgJetPrefab.gameObject);
            XNewPlayerProgJetObject.name = "Player Prog-Jet";
            XNewPlayerProgJetObject.tag = "Player";
            m_PlayerProgJet = XNewPlayerProgJetObject.GetComponent<ProgJetController>();
            // These handlers are subscribed once, together with creation, so a reused jet never
            // receives duplicate handlers.
            m_PlayerProgJet.OnCellEntering += PlayerProgJet_OnCellEntering;
            m_PlayerProgJet.OnDestroy += PlayerProgJet_OnDestroy;
        }

        // Destroy previous safety-guardians
        if (null == m_Guardians)
        {
            m_Guardians = new List<GuardianController>();
        }
        else
        {
            foreach (var XGuardian in m_Guardians)
            {
                GameObject.Destroy(XGuardian.gameObject);
            }
            m_Guardians.Clear();
        }

        // Spawn safety-guardians
        for (int I = UnityEngine.Random.Range(3, 6); I > 0; I--)
        {
            // Integer Random.Range excludes its maximum, so the loop above spawns 3, 4 or 5
            // guardians.
            var NewGuardianObject = GameObject.Instantiate(GuardianPrefab.gameObject);
            NewGuardianObject.name = string.Format("Guardian[{0}]", m_Guardians.Count);
            NewGuardianObject.tag = "Enemy";            
            m_Guardians.Add(NewGuardianObject.GetComponent<GuardianController>());
        }

        // Reset counters :
        m_AccumulatedTimeForGroundMassEffect = 0f;        
        // Setting the backing field to -1 first makes the setter see a change to 0 and so refresh
        // the score text; the same is done for time below.
        m_GamePartyScore = -1f;
        GamePartyScore = 0f;
        m_GamePartyTime = -1f;
        GamePartyTime = 0f;

        // Generation process has begun :
        m_CurrentMap.OnMapGenerationDone += OnMapGenerationDone;
        // The handler removes itself when called, so subscribing again for each new party does not
        // stack handlers.
        m_CurrentMap.StartMapGeneration();
    }

    private void PlayerProgJet_OnDestroy()
    {
        GameOver(false);
    }

    /// <summary>
    /// Only a running party gets the score bonus and the game-over panel. The coroutine handle is
    /// cleared here, so any later call just stops the guardians again.
    /// </summary>
    private void GameOver(bool Success)
    {
        // Stop IAs :
        foreach (var Guardian in m_Guardians)
        {
            Guardian.StopIA();
        }
        if (null != m_GamePartyCoroutine)
        {
            StopCoroutine(m_GamePartyCoroutine);
            m_GamePartyCoroutine = null;

            if (Success)
            {
                // Bonus multiply by percent of the map seen :
                float XTotalNumberOfCells = m_CurrentMap.MapSetup.Height * m_CurrentMap.MapSetup.Width;
                // Divides total cells by cells still standing. For example, a 10 by 10 map with 20
                // destroyed cells gives 100 / 80 = 1.25, so the score grows by a quarter.
                float XRatio = XTotalNumberOfCells / (XTotalNumberOfCells - m_CurrentMap.DestroyedCellCount);
                GamePartyScore *= XRatio;
            }

            ActivateGameOverUI(Success, GamePartyScore, GamePartyTime);
        }
    }

    /// <summary>
    /// Falls back to the menu if generation fails or no spawn position is found. Otherwise it
    /// starts the game UI, the jet, the guardians and the coroutine, in that order.
    /// </summary>
    private void OnMapGenerationDone(bool Result)
    {
        m_CurrentMap.OnMapGenerationDone -= OnMapGenerationDone;
        if (Result)
        {
            // Search spawn position for Player Prog-Jet :
            m_CurrentMap.SearchSpawnPosition((bool Success, int iz, int ix, Orientation Orientation) =>
                {
                    if (Success)
                    {
                        ActivateGameUI();

                        // Spawn Player Prog-Jet :
                        m_PlayerProgJet.OwningMap = m_CurrentMap;
                        m_PlayerProgJet.SpawnAt(iz, ix, Orientation);
                        
                        // Spawn all safety-guardians :
                        float XOrientation = UnityEngine.Random.Range(0f, 360f);
                        // A random start angle, stepped by 360 / count, spreads the guardians
                        // evenly around the map; for example, 4 guardians starting at 10 degrees
                        // sit at 10, 100, 190 and 280.
                        foreach (var Guardian in m_Guardians)
                        {
                            Guardian.OwningMap = m_CurrentMap;
                            Guardian.PlayerProgJet = m_PlayerProgJet;
                            Guardian.MapGuardians = m_Guardians;
                            // The distance is 0.8 to 1.6 cell sizes, multiplied by map width for x
                            // and by map height for z, so guardians sit on an ellipse scaled to
                            // the map, at the border flying height.
                            float XDistanceForSpawn = UnityEngine.Random.Range(0.8f, 1.6f) * m_CurrentMap.MapCellSet.Size;
                            float XCenterCircleX = Mathf.Cos(XOrientation * Mathf.Deg2Rad) * m_CurrentMap.MapSetup.Width * XDistanceForSpawn;
                            float XCenterCircleZ = Mathf.Sin(XOrientation * Mathf.Deg2Rad) * m_CurrentMap.MapSetup.Height * XDistanceForSpawn;
                            Guardian.SpawnAt(new Vector3(XCenterCircleX, m_CurrentMap.MapCellSet.BorderFlySafeHeight, XCenterCircleZ));
                            // Looks at the map centre at the guardian's own height, so the
                            // guardian turns only around the vertical axis.
                            Guardian.transform.LookAt(new Vector3(m_CurrentMap.transform.position.x, Guardian.transform.position.y, m_CurrentMap.transform.position.z));

                            XOrientation += 360f / m_Guardians.Count;
                        }

                        // Start gameplay coroutine :
                        m_GamePartyCoroutine = StartCoroutine(GamePartyCoroutine());
                    }
                    else
                    {
                        ActivateMenuUI();
                    }
                });
        }
        else
        {
            ActivateMenuUI();
        }
    }

    /// <summary>
    /// Runs one pass per frame until GameOver stops it. The step order matters: gauges drain and
    /// actions stop before the jet moves, and the camera and counters update after the move.
    /// </summary>
    private IEnumerator GamePartyCoroutine()
    {     
        //! Real gameplay during one party
        
        Vector2Int CurrentScreenSize = new Vector2Int(Screen.width, Screen.height);
        while (true)
        {
            // 1. Reboot keys for turning
            bool TurnLeftIsQuery = Input.GetButtonUp("ProgJet - Turn Left");
            bool TurnRightIsQuery = Input.GetButtonUp("ProgJet - Turn Right");
            // A turn is taken on button release. If both buttons are released in the same frame,
            // neither wins and the previous turn query stays.
            if (TurnLeftIsQuery && !TurnRightIsQuery)
            {
                m_PlayerProgJet.CurrentTurnQuery = TurnDirection.Leftward;
            }
            else if (TurnRightIsQuery && !TurnLeftIsQuery)
            {
                m_PlayerProgJet.CurrentTurnQuery = TurnDirection.Rightward;
            }

            // 1bis. Screen resizing
            if (Screen.width != CurrentScreenSize.x || Screen.height != CurrentScreenSize.y)
            {
                // Caching the new size means the gauges are laid out again only once per change.
                CurrentScreenSize = new Vector2Int(Screen.width, Screen.height);
                UpdateActionPositions();
            }

            // 2. Detect keyboard : 1..9 activate icon
            for (int I = 0, C = Mathf.Min(c_ActionKeyCodes.Length / 2, m_ActionGauges.Count); I < C; I++)
            {
                if (Input.GetKeyDown(c_ActionKeyCodes[I*2]) || Input.GetKeyDown(c_ActionKeyCodes[I*2+1]))
                {
                    var XGauge = m_OrderedActionsGauges[I];
                    var XType = m_ActionGaugeTypes[I];
                    // A key press toggles the action. Available becomes Activated and starts it;
                    // Activated goes back to Available or Inactive, depending on IsReady, and
                    // stops it; Inactive ignores the key.
                    switch (XGauge.ActionState)
                    {
                        case GaugeController.ActionIconState.Inactive:
                            {
                                // Nothing to do : not active...
                                break;
                            }
                        case GaugeController.ActionIconState.Available:
                            {
                                XGauge.ActionState = GaugeController.ActionIconState.Activated;
                                OnStartAction(XType, XGauge);
                                break;
                            }
                        case GaugeController.ActionIconState.Activated:
                            {
                                XGauge.ActionState = XGauge.IsReady ? GaugeController.ActionIconState.Available : GaugeController.ActionIconState.Inactive;
                                OnStopAction(XType, XGauge);
                                break;
                            }
                    }
                }
            }

            // 3. Usages
            var CacheActionGaugesCount = m_ActionGauges.Count;
            // Every activated gauge drains each frame. Below the minimum level it stays activated
            // and only loses IsReady, until it reaches zero.
            for (int I = 0; I < CacheActionGaugesCount; I++)
            {
                if (GaugeController.ActionIconState.Activated == m_OrderedActionsGauges[I].ActionState)
                {
                    var XGauge = m_OrderedActionsGauges[I];
                    var XType = m_ActionGaugeTypes[I];
                    if (XGauge.CurrentLevel > 0f)
                    {
                        // Consume the gauge
                        XGauge.CurrentLevel -= XGauge.GaugeSetup.UsageDecrementSpeed * Time.deltaTime;
                        // CurrentLevel clamps to 0..1, so the drain stops at exactly 0 and the
                        // empty-gauge branch runs on a later frame.
                        if (XGauge.CurrentLevel < XGauge.GaugeSetup.MinimumLoadValueToUse)
                        {
                            XGauge.IsReady = false;
                        }

                        switch (XType)
                        {
                            case CellType.GroundMass:
                                {
                                    // Accumulated seconds are turned into whole removal ticks. For
                                    // example, 0.98 plus a 0.05 frame gives 1.03, so one tick runs
                                    // and 0.03 carries over. Each tick removes up to
                                    // RemovedLightWallPerSecond light walls.
                                    m_AccumulatedTimeForGroundMassEffect += Time.deltaTime;
                                    while (XGauge.ActionState == GaugeController.ActionIconState.Activated && m_AccumulatedTimeForGroundMassEffect > 1f)
                                    {
                                        m_AccumulatedTimeForGroundMassEffect--;
                                        for (int TT = m_PlayerProgJet.Setup.RemovedLightWallPerSecond; TT > 0; TT--)
                                        {
                                            // When no light wall is left, the action stops. The
                                            // break leaves only the for loop, but the while
                                            // condition then sees the state is no longer Activated
                                            // and exits as well.
                                            if (!m_PlayerProgJet.RemoveFirstLightWall())
                                            {
                                                XGauge.ActionState = XGauge.IsReady ? GaugeController.ActionIconState.Available : GaugeController.ActionIconState.Inactive;
                                                OnStopAction(XType, XGauge);
                                                break;
                                            }
                                        }
                                    }                                
                                    break;
                                }
                            case CellType.Resistor:
                                {
                                    // Nothing to do
                                    break;
                                }
                            case CellType.Star:
                                {
                                    // Nothing to do
                                    break;
                                }
                        }
                    }
                    else
                    {
                        // Gauge is empty
                        XGauge.IsReady = false;
                        XGauge.ActionState = GaugeController.ActionIconState.Inactive;
                        OnStopAction(XType, XGauge);

                        // Star fully used : the area is left
                        if (CellType.Star == XType)
                        {
                            // Emptying the Star gauge ends the party as a success, which applies
                            // the map bonus in GameOver.
                            GameOver(true);
                        }
                    }
                }
            }

            // 4. Move
            m_PlayerProgJet.MoveForward();

            // 5. Camera effects
            m_PlayerProgJet.UpdateCamera();

            // 6. Score & Time :
            GamePartyTime += Time.deltaTime;
            // Adds the square of elapsed time once per frame, for example 100 per frame at 10
            // cycles, so the total also depends on how many frames run.
            GamePartyScore += (GamePartyTime * GamePartyTime);

            // Wait next frame 
            yield return null;
        }
    }

    /// <summary>
    /// Inspector pairing of a cell type with the gauge setup used for that type's action gauge.
    /// </summary>
    [Serializable]
    public class ActionDefinition
    {
        public CellType CellType;
        public GaugeSetup GaugeSetup;
    }

    /// <summary>
    /// Centres the gauges in a row 16 units apart, using the first gauge's width for all of them.
    /// For example, with three 64-wide icons the total is 3 * 80 - 16 = 224, the first centre is
    /// -112 + 32 = -80, and the others follow at 0 and 80. Returns false before the gauges exist or
    /// when none were created.
    /// </summary>
    private bool UpdateActionPositions()
    {
        // Not initialized ?
        if (null == m_ActionGauges || m_OrderedActionsGauges.Count == 0)
        {
            return false;
        }

        // Size of one gauge :
        var XRectTransform = m_OrderedActionsGauges[0].GetComponent<RectTransform>();
        float XIconSize = XRectTransform.offsetMax.x - XRectTransform.offsetMin.x;

        // 1. Compute size of all gauges with spacing (= 16)
        float XSpacing = 16;
        float XTotalWidth = m_OrderedActionsGauges.Count * (XIconSize + XSpacing) - XSpacing;

        // 2. Set initial position
        float XTranslateX = -0.5f * XTotalWidth + XIconSize * 0.5f;

        // 3. For each gauges => position and update its local size
        float XMoveStep = XIconSize + XSpacing;
        foreach (var Gauge in m_OrderedActionsGauges)
        {
            XRectTransform = Gauge.GetComponent<RectTransform>();
            XRectTransform.anchoredPosition = new Vector3(XTranslateX, 0, 0); // Position

            // Resize :
            Gauge.transform.localScale = Vector3.one;

            XTranslateX += XMoveStep;
        }

        return true;
    }

    /// <summary>
    /// Capacitor starts the jet's speed boost and GroundMass restarts its wall-removal timer.
    /// Resistor and Star have no start effect; only their drain and score multipliers act.
    /// </summary>
    private void OnStartAction(CellType TheCellType, GaugeController TheGauge)
    {
        switch (TheCellType)
        {
            case CellType.Capacitor:
                {
                    m_PlayerProgJet.StartForwardSpeedBoost();
                    break;
                }
            case CellType.GroundMass:
                {
                    m_AccumulatedTimeForGroundMassEffect = 0f;
                    break;
                }
            case CellType.Resistor:
                {
                    break;
                }
            case CellType.Star:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Capacitor ends the speed boost; the other types need no cleanup here.
    /// </summary>
    private void OnStopAction(CellType TheCellType, GaugeController TheGauge)
    {
        switch (TheCellType)
        {
            case CellType.Capacitor:
                {
                    m_PlayerProgJet.StopForwardSpeedBoost();
                    break;
                }
            case CellType.Resistor:
                {
                    break;
                }
            case CellType.Star:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Handles the jet entering a cell. The cell's gauge, if it has one, gains
    /// IncrementValuePerGain, becomes ready at the threshold, and turns Available if it was
    /// Inactive; an Activated gauge keeps its state. The gain happens before scoring, so a gauge
    /// made ready by this cell already applies its ready multiplier below.
    /// </summary>
    private void PlayerProgJet_OnCellEntering(int iz, int ix)
    {
        // Ready to use special capacity ?
        var XCellType = m_CurrentMap.GetCellType(iz, ix);
        if (m_ActionGauges.TryGetValue(XCellType, out GaugeController XGauge))
        {
            XGauge.CurrentLevel += XGauge.GaugeSetup.IncrementValuePerGain;
            if (XGauge.CurrentLevel >= XGauge.GaugeSetup.MinimumLoadValueToUse)
            {
                XGauge.IsReady = true;

                // Perhaps to much shortcut...
                if (GaugeController.ActionIconState.Inactive == XGauge.ActionState)
                {
                    XGauge.ActionState = GaugeController.ActionIconState.Available;
                }
            }
        }

        // Score
        float XNewScoreAdded = 0f;
        // Sets the base score per cell type. Types not listed score 0, and the multipliers leave 0
        // unchanged.
        switch (XCellType)
        {
            case CellType.Normal: XNewScoreAdded = 5; break;
            case CellType.Capacitor: XNewScoreAdded = 25; break;
            case CellType.Resistor: XNewScoreAdded = 50; break;
            case CellType.GroundMass: XNewScoreAdded = 100; break;
            case CellType.Star: XNewScoreAdded = 1000; break;
            default: break;
        }
        // Multipliers stack, with each ready gauge and each activated gauge multiplying the base.
        // For example, a Normal cell (5) with Capacitor both ready and activated gives 5 * 2.5 *
        // 10 = 125. These lookups need Capacitor, Resistor, GroundMass and Star all defined,
        // otherwise the indexer throws.
        if (m_ActionGauges[CellType.Capacitor].IsReady)
        {
            XNewScoreAdded *= 2.5f;
        }
        if (m_ActionGauges[CellType.Capacitor].ActionState == GaugeController.ActionIconState.Activated)
        {
            XNewScoreAdded *= 10.0f;
        }
        if (m_ActionGauges[CellType.Resistor].IsReady)
        {
            XNewScoreAdded *= 3.5f;
        }
        if (m_ActionGauges[CellType.Resistor].ActionState == GaugeController.ActionIconState.Activated)
        {
            XNewScoreAdded *= 7.0f; 
        }
        if (m_ActionGauges[CellType.GroundMass].IsReady)
        {
            XNewScoreAdded *= 5f; 
        }
        if (m_ActionGauges[CellType.GroundMass].ActionState == GaugeController.ActionIconState.Activated)
        {
            XNewScoreAdded *= 35.0f;
        }
        if (m_ActionGauges[CellType.Star].IsReady)
        {
            XNewScoreAdded *= 17.0f;
        }
        if (m_ActionGauges[CellType.Star].ActionState == GaugeController.ActionIconState.Activated)
        {
            XNewScoreAdded *= 152.0f;
        }

        GamePartyScore += XNewScoreAdded;
    }

    /// <summary>
    /// Clamps the value to zero or more and rewrites the text only when the value changes. The
    /// format groups digits in threes with spaces and rounds to a whole number, and Trim drops
    /// leading spaces left by unused digit places.
    /// </summary>
    private float GamePartyScore
    {
        get { return m_GamePartyScore; }
        set 
        {
            value = Mathf.Max(0.0f, value);
            if (value != m_GamePartyScore)
            {
                m_GamePartyScore = value;
                ScoreUI.text = string.Format("{0:### ### ### ##0}", m_GamePartyScore).Trim();
            }
        }
    }

    /// <summary>
    /// Uses the same clamping and formatting as the score, with a " cycles" suffix added.
    /// </summary>
    private float GamePartyTime
    {
        get { return m_GamePartyTime; }
        set 
        {
            value = Mathf.Max(0.0f, value);
            if (value != m_GamePartyTime)
            {
                m_GamePartyTime = value;
                TimeUI.text = string.Format("{0:### ### ### ##0}", m_GamePartyTime).Trim() + " cycles";
            }
        }
    }

    /// <summary>
    /// The menu and game views are mutually exclusive: the menu backdrop, camera and panel take
    /// Active, and the game panel takes its opposite. The game-over panel is always hidden.
    /// </summary>
    private void ActivateMenuUI(bool Active = true)
    {
        MenuBackdrop.gameObject.SetActive(Active);
        CameraForMenu.gameObject.SetActive(Active);
        MenuPanelUI.gameObject.SetActive(Active);
        GamePanelUI.gameObject.SetActive(!Active);
        GameOverPanelUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirrors ActivateMenuUI with the roles swapped.
    /// </summary>
    private void ActivateGameUI(bool Active = true)
    {
        MenuBackdrop.gameObject.SetActive(!Active);
        CameraForMenu.gameObject.SetActive(!Active);
        MenuPanelUI.gameObject.SetActive(!Active);
        GamePanelUI.gameObject.SetActive(Active);
        GameOverPanelUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the game-over panel over the game panel without hiding it. The text comes from the
    /// backing fields, which already hold the bonus-adjusted score.
    /// </summary>
    private void ActivateGameOverUI(bool Success, float Score, float Time)
    {
        GameOverPanelUI.gameObject.SetActive(true);
        GameOverMessageUI.text = Success ? "You have safety left the area" : "You have been destroyed !";
        GameOverScoreUI.text = string.Format("{0:### ### ### ##0}", m_GamePartyScore).Trim();
        GameOverTimeUI.text = string.Format("{0:### ### ### ##0}", m_GamePartyTime).Trim() + " cycles";
    }

    /// <summary>
    /// Registers the singleton and starts on the menu view.
    /// </summary>
    private void Awake()
    {
        s_Instance = this;
        ActivateMenuUI();        
    }

    private void OnDestroy()
    {
        // Clears the singleton only if it still points to this engine.
        if (this == s_Instance)
        {
            s_Instance = null;
        }        
    }

    private static GameEngine s_Instance = null;
    private ProgJetController m_PlayerProgJet;
    private List<GuardianController> m_Guardians;
    private MapController m_CurrentMap;
    /// <summary>
    /// Looks up a gauge by cell type for scoring and filling. The two lists below hold the same
    /// gauges and their types in key order.
    /// </summary>
    private Dictionary<CellType, GaugeController> m_ActionGauges;
    private List<CellType> m_ActionGaugeTypes;
    private List<GaugeController> m_OrderedActionsGauges;
    
    /// <summary>
    /// Non-null only while a party is running; GameOver uses this to decide whether a party is
    /// actually ending.
    /// </summary>
    private Coroutine m_GamePartyCoroutine;
    
    /// <summary>
    /// Holds seconds of GroundMass activity not yet turned into a removal tick; fractions carry
    /// over between frames.
    /// </summary>
    private float m_AccumulatedTimeForGroundMassEffect;
    private float m_GamePartyScore;
    private float m_GamePartyTime;

    /// <summary>
    /// Two keys per action slot, the top-row digit followed by the keypad digit, for slots 1 to 9.
    /// </summary>
    private static readonly KeyCode[] c_ActionKeyCodes = new KeyCode[]
        {
            KeyCode.Alpha1, KeyCode.Keypad1,
            KeyCode.Alpha2, KeyCode.Keypad2,
            KeyCode.Alpha3, KeyCode.Keypad3,
            KeyCode.Alpha4, KeyCode.Keypad4,
            KeyCode.Alpha5, KeyCode.Keypad5,
            KeyCode.Alpha6, KeyCode.Keypad6,
            KeyCode.Alpha7, KeyCode.Keypad7,
            KeyCode.Alpha8, KeyCode.Keypad8,
            KeyCode.Alpha9, KeyCode.Keypad9,
        };
}
