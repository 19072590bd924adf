/*
 * Asset describing map cells: their world size, a flight height for borders, and prefab choices
 * per cell type.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Map Cell Set", menuName = "Data/Map/Cell Set")]
public class MapCellSet : ScriptableObject
{
    [Serializable]
    public class PrefabSubset
    {
        public CellType CellType;
        public GameObject[] Prefabs;
    }

    public float Size;
    public float BorderFlySafeHeight;
    public PrefabSubset[] PrefabsPerType;
}
