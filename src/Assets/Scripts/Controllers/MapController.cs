/*
 * Builds a Height by Width grid of cells, one row per frame, centred on the controller's
 * transform. The outer ring gets border types, and inner cells get a weighted random type and a
 * random ground prefab of that type. OnMapGenerationDone reports the end of the build. Other
 * components then query cells by index or world position, record light walls, destroy ground and
 * ask for a spawn. A spawn is a random free cell and an orientation whose next cell is also free.
 * Every query treats the grid as absent until generation has allocated m_Cells.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapController : MonoBehaviour
{
    public MapSetup MapSetup;
    public MapCellSet MapCellSet;

    /// <summary>
    /// A struct held in the array: a change must be written through m_Cells[iz, ix], because a copy
    /// such as IsOverCell's out value does not write back.
    /// </summary>
    public struct MapCell
    {
        public CellType Type;
        public CellPosition Position;
        public GameObject Ground;
        public Transform LightWall;
    }

    /// <summary>
    /// On failure, iz and ix are -1.
    /// </summary>
    public delegate void OnSpawnPositionSearchedMethod(bool Success, int iz, int ix, Orientation Orientation);

    /// <summary>
    /// Raised with true after the last row, and with false when MapSetup or MapCellSet is missing.
    /// </summary>
    public event OnDoneMethod_R OnMapGenerationDone;

    public int DestroyedCellCount
    {
        get
        {
            return m_DestroyedCellCount;
        }
    }

    /// <summary>
    /// Indexed [iz, ix]: dimension 0 has Height rows along z, and dimension 1 has Width columns
    /// along x.
    /// </summary>
    private MapCell[,] m_Cells;
    private int m_DestroyedCellCount;

    // Inner cells : Normal most often, Star rarest
    private static readonly CellType[] c_InnerCellTypes = { CellType.Normal, CellType.Capacitor, CellType.Resistor, CellType.GroundMass, CellType.Star };
    /// <summary>
    /// Parallel to c_InnerCellTypes. The weights sum to 100, so each one is a percentage: Normal
    /// 80%, Star 2%.
    /// </summary>
    private static readonly int[] c_InnerCellTypeWeights = { 80, 7, 6, 5, 2 };

    public void StartMapGeneration()
    {
        StartCoroutine(MapGeneration_Coroutine());
    }

    public Vector3 GetCellPosition(int iz, int ix)
    {
        float Size = MapCellSet.Size;
        // The grid is centred on transform.position: with Width 10 and Size 2, column 0 sits at x
        // = 1 - 10 = -9 and column 9 at +9.
        return transform.position + new Vector3((ix + 0.5f) * Size - 0.5f * MapSetup.Width * Size, 0.0f, (iz + 0.5f) * Size - 0.5f * MapSetup.Height * Size);
    }

    public bool IsOverCell(Vector3 Position, out MapCell Cell)
    {
        Vector3 Offset = Position - transform.position;
        // Inverse of GetCellPosition: x offset -9 with Size 2 and Width 10 gives -4.5 + 5 = 0.5,
        // which floors to 0. Floor makes a point just past the low edge give -1, which then fails
        // IsOnGrid.
        int iz = Mathf.FloorToInt(Offset.z / MapCellSet.Size + 0.5f * MapSetup.Height);
        int ix = Mathf.FloorToInt(Offset.x / MapCellSet.Size + 0.5f * MapSetup.Width);
        bool OnGrid = IsOnGrid(iz, ix);
        Cell = OnGrid ? m_Cells[iz, ix] : new MapCell();
        return OnGrid;
    }

    public CellType GetCellType(int iz, int ix)
    {
        // None stands both for off-grid indices and for cells whose ground was destroyed.
        return IsOnGrid(iz, ix) ? m_Cells[iz, ix].Type : CellType.None;
    }

    public bool CellIsFree(int iz, int ix)
    {
        return IsGroundCell(iz, ix) && m_Cells[iz, ix].LightWall == null;
    }

    public void UpdateLightWallOnCell(int iz, int ix, Transform LightWall)
    {
        // Off-grid writes are ignored; passing null clears the wall, which frees the cell again.
        if (IsOnGrid(iz, ix))
        {
            m_Cells[iz, ix].LightWall = LightWall;
        }
    }

    public void DestroyCellGround(int iz, int ix)
    {
        // Type becomes None, so a second call on the same cell does nothing and each cell is
        // counted once. A ground cell left without a prefab has a null Ground and is never
        // counted.
        if (IsGroundCell(iz, ix) && m_Cells[iz, ix].Ground != null)
        {
            Destroy(m_Cells[iz, ix].Ground);
            m_Cells[iz, ix].Ground = null;
            m_Cells[iz, ix].Type = CellType.None;
            m_DestroyedCellCount++;
        }
    }

    public void SearchSpawnPosition(OnSpawnPositionSearchedMethod Callback)
    {
        var Candidates = new List<KeyValuePair<CellPosition, Orientation>>();
        // The null test sits in the loop condition, so with no grid there are no candidates and
        // the callback reports failure.
        for (int iz = 0; m_Cells != null && iz < m_Cells.GetLength(0); ++iz)
        {
            for (int ix = 0; ix < m_Cells.GetLength(1); ++ix)
            {
                if (!CellIsFree(iz, ix))
                {
                    continue;
                }
                // Adds one candidate for each orientation whose destination cell is free too, so a
                // cell with more free neighbours is more likely to be drawn.
                for (var O = Orientation.North; O <= Orientation.West; ++O)
                {
                    if (CellIsFree(O.GetDestinationZ(iz), O.GetDestinationX(ix)))
                    {
                        Candidates.Add(new KeyValuePair<CellPosition, Orientation>(new CellPosition(iz, ix), O));
                    }
                }
            }
        }

        if (Candidates.Count == 0)
        {
            // The callback runs at once, before SearchSpawnPosition returns, on both paths.
            Callback(false, -1, -1, Orientation.North);
            return;
        }
        var Chosen = Candidates[UnityEngine.Random.Range(0, Candidates.Count)];
        Callback(true, Chosen.Key.iz, Chosen.Key.ix, Chosen.Value);
    }

    private bool IsOnGrid(int iz, int ix)
    {
        return m_Cells != null && iz >= 0 && iz < m_Cells.GetLength(0) && ix >= 0 && ix < m_Cells.GetLength(1);
    }

    // On the grid, neither a hole nor a border
    private bool IsGroundCell(int iz, int ix)
    {
        switch (GetCellType(iz, ix))
        {
            case CellType.None:
            case CellType.DefaultBorder:
            case CellType.SpecialBorder:
            return false;
        }
        return true;
    }

    private IEnumerator MapGeneration_Coroutine()
    {
        // Clear the former map
        if (m_Cells != null)
        {
            foreach (var Cell in m_Cells)
            {
                if (Cell.Ground != null)
                {
                    Destroy(Cell.Ground);
                }
            }
            m_Cells = null;
        }
        // Reset before the setup check, so a failed generation leaves no grid and a zero count.
        m_DestroyedCellCount = 0;

        if (MapSetup == null || MapCellSet == null)
        {
            if (OnMapGenerationDone != null)
            {
                OnMapGenerationDone(false);
            }
            yield break;
        }

        // Row by row, a frame a row : border ring (corners are special), random types inside
        m_Cells = new MapCell[MapSetup.Height, MapSetup.Width];
        for (int iz = 0; iz < MapSetup.Height; ++iz)
        {
            for (int ix = 0; ix < MapSetup.Width; ++ix)
            {
                bool BorderZ = iz == 0 || iz == MapSetup.Height - 1;
                bool BorderX = ix == 0 || ix == MapSetup.Width - 1;
                // For Height 5 and Width 4, cells (0,0), (0,3), (4,0) and (4,3) are SpecialBorder,
                // and the rest of the ring is DefaultBorder.
                CellType Type = BorderZ && BorderX ? CellType.SpecialBorder : (BorderZ || BorderX ? CellType.DefaultBorder : DrawInnerCellType());
                m_Cells[iz, ix].Type = Type;
                m_Cells[iz, ix].Position = new CellPosition(iz, ix);
                m_Cells[iz, ix].Ground = CreateGround(iz, ix, Type);
            }

            // One row per frame: a map of Height rows takes Height frames, and the done event
            // comes on the frame after the last row.
            yield return null;
        }

        if (OnMapGenerationDone != null)
        {
            OnMapGenerationDone(true);
        }
    }

    private static CellType DrawInnerCellType()
    {
        int TotalWeight = 0;
        foreach (var Weight in c_InnerCellTypeWeights)
        {
            TotalWeight += Weight;
        }
        // Draw is in [0, 100). Draw 85 gives 85 - 80 = 5, then 5 - 7 = -2, which picks Capacitor.
        // The loop has no bound because the draw is below the weights' sum, so it goes negative by
        // the last index.
        int Draw = UnityEngine.Random.Range(0, TotalWeight);
        for (int Index = 0; ; ++Index)
        {
            Draw -= c_InnerCellTypeWeights[Index];
            if (Draw < 0)
            {
                return c_InnerCellTypes[Index];
            }
        }
    }

    private GameObject CreateGround(int iz, int ix, CellType Type)
    {
        // The first subset with this type and at least one prefab wins. With none, null is
        // returned and the cell keeps its type.
        foreach (var Subset in MapCellSet.PrefabsPerType)
        {
            if (Subset.CellType == Type && Subset.Prefabs.Length > 0)
            {
                var Ground = GameObject.Instantiate(Subset.Prefabs[UnityEngine.Random.Range(0, Subset.Prefabs.Length)]);
                Ground.name = string.Format("Cell[{0},{1}]", iz, ix);
                Ground.transform.parent = transform;
                Ground.transform.position = GetCellPosition(iz, ix);
                return Ground;
            }
        }
        return null;
    }
}
