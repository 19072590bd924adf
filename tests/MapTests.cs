/*
 * Exercises MapController on fresh copies of the scene's map prefab. The tests cover generation
 * spread over frames, the world placement of the 16 by 24 cells, which cells count as free, and
 * the spawn search. NewMap subscribes a list to OnMapGenerationDone so a test can see when and how
 * generation ended, and GeneratedMap waits up to 100 frames for that result. Cells are addressed
 * by row iz and column ix, and indices off the grid read as CellType.None.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MapTests
{
    // The scene's map prefab cloned as GameEngine does; Done gets each result of the generation.
    private static MapController NewMap(List<bool> Done)
    {
        var Map = Object.Instantiate(Play.LoadScene().MapPrefab.gameObject).GetComponent<MapController>();
        Map.OnMapGenerationDone += Done.Add;
        return Map;
    }

    private static MapController GeneratedMap()
    {
        var Done = new List<bool>();
        MapController Map = NewMap(Done);
        Map.StartMapGeneration();
        // Fails the test if no result arrives within 100 frames.
        Assert.True(Play.Until(() => Done.Count > 0, 100));
        return Map;
    }

    [Fact]
    public void GenerationBuildsTheGridARowAFrameWithItsBorderRingThenReportsIt()
    {
        var Done = new List<bool>();
        MapController Map = NewMap(Done);
        Map.StartMapGeneration();
        // The sixteen rows are built one per frame: nothing is reported after 15 frames, and true
        // arrives on the sixteenth.
        Play.Frames(15);
        Assert.Empty(Done);
        Play.Frames(1);
        Assert.Equal(new[] { true }, Done);

        var Counts = new Dictionary<CellType, int>();
        for (int iz = 0; iz < 16; iz++)
        {
            for (int ix = 0; ix < 24; ix++)
            {
                // Counts the grid edges a cell lies on. The four corners have 2 and must be
                // SpecialBorder, the rest of the ring has 1 and must be DefaultBorder, and inner
                // cells have 0 and range from Normal to Star.
                int Borders = (iz == 0 || iz == 15 ? 1 : 0) + (ix == 0 || ix == 23 ? 1 : 0);
                CellType Type = Map.GetCellType(iz, ix);
                Assert.Equal(Borders == 2 ? CellType.SpecialBorder : Borders == 1 ? CellType.DefaultBorder : Type, Type);
                Assert.InRange(Type, Borders == 0 ? CellType.Normal : CellType.DefaultBorder, CellType.Star);
                Counts[Type] = Counts.GetValueOrDefault(Type) + 1;
                // Each cell's ground is a child named after its indices and placed at the cell's
                // position.
                Transform Ground = Map.transform.Find(string.Format("Cell[{0},{1}]", iz, ix));
                Assert.Equal(Map.GetCellPosition(iz, ix), Ground.position);
            }
        }
        // Normal covers at least half of the 14 × 22 = 308 inner cells, and stars must be rarer
        // than capacitors.
        Assert.InRange(Counts[CellType.Normal], 14 * 22 / 2, 14 * 22);
        Assert.True(Counts[CellType.Star] < Counts[CellType.Capacitor]);

        // Without MapSetup: the former map is cleared and the result is false
        Map.MapSetup = null;
        Map.StartMapGeneration();
        Assert.Equal(new[] { true, false }, Done);
        // The failed run has also removed every child, and the grid now reads None.
        Assert.Equal(0, Map.transform.childCount);
        Assert.Equal(CellType.None, Map.GetCellType(1, 1));
    }

    [Fact]
    public void CellPositionsAndIsOverCellAgreeOnTheGridOnly()
    {
        MapController Map = GeneratedMap();
        Map.transform.position = new Vector3(100f, 0f, 50f);
        // Cells are 2 units apart and centred on the map: column 0 sits at x - 23 and row 0 at z -
        // 15. Indices off the grid, such as (-1, 24), follow the same formula and give x + 25, z -
        // 17.
        Assert.Equal(new Vector3(100f - 23f, 0f, 50f - 15f), Map.GetCellPosition(0, 0));
        Assert.Equal(new Vector3(100f + 25f, 0f, 50f - 17f), Map.GetCellPosition(-1, 24));

        MapController.MapCell Cell;
        for (int iz = 0; iz < 16; iz++)
        {
            for (int ix = 0; ix < 24; ix++)
            {
                // An offset of 0.9 along x and -0.9 along z, and 3 in height, still falls in the
                // same cell.
                Assert.True(Map.IsOverCell(Map.GetCellPosition(iz, ix) + new Vector3(0.9f, 3f, -0.9f), out Cell));
                Assert.Equal(new CellPosition(iz, ix), Cell.Position);
                Assert.Equal(Map.GetCellType(iz, ix), Cell.Type);
            }
        }
        // Positions one step beyond the grid are not over any cell.
        Assert.False(Map.IsOverCell(Map.GetCellPosition(-1, 5), out Cell));
        Assert.False(Map.IsOverCell(Map.GetCellPosition(5, 24), out Cell));
        Assert.Equal(CellType.None, Map.GetCellType(16, 0));
        Assert.Equal(CellType.None, Map.GetCellType(0, -1));
    }

    [Fact]
    public void FreeCellsExcludeBordersLightWallsHolesAndWhatIsOffTheGrid()
    {
        MapController Map = GeneratedMap();
        Assert.True(Map.CellIsFree(1, 1));
        Assert.False(Map.CellIsFree(0, 0));
        Assert.False(Map.CellIsFree(0, 5));
        Assert.False(Map.CellIsFree(-1, 1));
        // Border cells and indices off the grid are never free.
        Assert.False(Map.CellIsFree(1, 24));

        Map.UpdateLightWallOnCell(1, 1, new GameObject("Light Wall").transform);
        Assert.False(Map.CellIsFree(1, 1));
        Map.UpdateLightWallOnCell(1, 1, null);
        // A light wall set on a cell occupies it, and clearing the wall with null frees the cell
        // again.
        Assert.True(Map.CellIsFree(1, 1));

        // A hole is counted once; a border keeps its ground
        Map.DestroyCellGround(1, 1);
        // Destroying the same cell twice counts only once, and destroying a border cell leaves it
        // unchanged.
        Map.DestroyCellGround(1, 1);
        Map.DestroyCellGround(0, 5);
        Assert.Equal(1, Map.DestroyedCellCount);
        Assert.False(Map.CellIsFree(1, 1));
        Assert.Equal(CellType.None, Map.GetCellType(1, 1));
        Assert.Null(Map.transform.Find("Cell[1,1]"));
        Assert.Equal(CellType.DefaultBorder, Map.GetCellType(0, 5));
        Assert.NotNull(Map.transform.Find("Cell[0,5]"));
    }

    [Fact]
    public void SpawnSearchGivesAFreeCellWhoseNextCellIsFreeOrFails()
    {
        MapController Map = GeneratedMap();
        var Found = new List<string>();
        MapController.OnSpawnPositionSearchedMethod Record = (Success, iz, ix, Heading) =>
        {
            // On success, both the reported cell and the cell one step along the reported heading
            // must be free.
            Assert.True(!Success || Map.CellIsFree(iz, ix) && Map.CellIsFree(Heading.GetDestinationZ(iz), Heading.GetDestinationX(ix)));
            Found.Add(Success ? string.Format("{0},{1} {2}", iz, ix, Heading) : "none");
        };
        Map.SearchSpawnPosition(Record);

        // Only [5,5] and [5,6] left free
        for (int iz = 1; iz < 15; iz++)
        {
            for (int ix = 1; ix < 23; ix++)
            {
                // Walls every inner cell except [5,5] and [5,6]. The only valid answers are then
                // either of those cells facing the other.
                Map.UpdateLightWallOnCell(iz, ix, iz == 5 && (ix == 5 || ix == 6) ? null : Map.transform);
            }
        }
        Map.SearchSpawnPosition(Record);
        Map.UpdateLightWallOnCell(5, 6, Map.transform);
        Map.SearchSpawnPosition(Record);

        Assert.NotEqual("none", Found[0]);
        Assert.Contains(Found[1], new[] { "5,5 East", "5,6 West" });
        // Once [5,6] is walled too, no free cell has a free cell ahead, so the search reports
        // failure.
        Assert.Equal("none", Found[2]);
    }
}
