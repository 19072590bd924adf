/*
 * Asset holding jet tuning: minimum speed, boost multiplier and a per-second wall-removal count.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Prog-Jet Setup", menuName = "Data/Prog-Jet/Setup")]
public class ProgJetSetup : ScriptableObject
{
    public float MinimumForwarSpeed;
    public float ForwardSpeedBoostMultiplier;
    public int RemovedLightWallPerSecond;
}
