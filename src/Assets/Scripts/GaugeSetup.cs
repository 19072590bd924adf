/*
 * Designer asset that gives a gauge its icon, bar gradient, gain per cell, usage threshold and
 * drain rate.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Gauge Setup", menuName = "Data/UI/Gauge setup")]
public class GaugeSetup : ScriptableObject
{
    public Sprite Icon;
    public Gradient BarGradient;
    public float IncrementValuePerGain;
    public float MinimumLoadValueToUse;
    public float UsageDecrementSpeed;
}
