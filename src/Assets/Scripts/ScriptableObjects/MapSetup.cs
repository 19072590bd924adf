/*
 * Grid size read by MapController: Width cells along x, Height along z.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Map Setup", menuName = "Data/Map/Setup")]
public class MapSetup : ScriptableObject
{
    public int Width;
    public int Height;
}
