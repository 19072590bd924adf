/*
 * Asset holding a guardian's tuning: caps for forward, vertical and turning speed, plus detection
 * and attack radii.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Guardian Setup", menuName = "Data/Guardian/Setup")]
public class GuardianSetup : ScriptableObject
{
    public float MaximumForwardSpeed;
    public float MaximumVerticalSpeed;
    public float MinimumRotationSpeed;
    public float MaximumRotationSpeed;
    public float LightWallDetectionRadius;
    public float AttackRadius;
    public float PlayerDetectionRadius;
}
