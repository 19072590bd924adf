/*
 * Aims and dims a spotlight rig through normalized controls: LightIntensity in [0, 1], and
 * YawAngle and PitchAngle in [-1, 1]. Each is mapped onto configured ranges, with 0 meaning the
 * median angle. LookAt converts a world point into the two angles. A coroutine started in Awake
 * scrolls the spot mesh's texture and ties its tint alpha to the intensity.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpotController : MonoBehaviour
{
    public Transform YawAxis;

    public float MinimumYawAngle;

    public float MedianYawAngle;

    public float MaximumYawAngle;

    public Transform PitchAxis;

    public float MinimumPitchAngle;

    public float MedianPitchAngle;

    public float MaximumPitchAngle;

    public Light SpotLight;

    public float MinimumLightIntensity;

    public float MaximumLightIntensity;

    public MeshRenderer SpotMesh;

    public float MinimumSpotMeshTintAlpha;

    public float MaximumSpotMeshTintAlpha;

    public Vector2 SpotMeshAnimationSpeed;

    public bool LightIsOn
    {
        get
        {
            return m_LightIntensity > 0f;
        }
    }

    /// <summary>
    /// Clamped to [0, 1]. At 0 the light is disabled and the spot mesh hidden. Above 0 the light's
    /// intensity is lerped between the minimum and maximum: 0.5 with 2 and 6 gives 4.
    /// </summary>
    public float LightIntensity
    {
        get
        {
            return m_LightIntensity;
        }
        set
        {
            value = Mathf.Clamp01(value);
            if (value != m_LightIntensity)
            {
                m_LightIntensity = value;
                if (m_LightIntensity == 0f)
                {
                    SpotLight.intensity = 0f;
                    SpotLight.enabled = false;
                    if (SpotMesh != null)
                    {
                        SpotMesh.gameObject.SetActive(false);
                    }
                }
                else
                {
                    SpotLight.intensity = Mathf.Lerp(MinimumLightIntensity, MaximumLightIntensity, m_LightIntensity);
                    SpotLight.enabled = true;
                    if (SpotMesh != null)
                    {
                        SpotMesh.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mapped piecewise around the median: -1 gives MinimumYawAngle, 0 gives MedianYawAngle and 1
    /// gives MaximumYawAngle. With -60, 0 and 30 degrees, -0.5 gives Lerp(-60, 0, 0.5) = -30 and
    /// 0.5 gives 15.
    /// </summary>
    public float YawAngle
    {
        get
        {
            return m_YawAngle;
        }
        set
        {
            value = Mathf.Clamp(value, -1f, 1f);
            if (value != m_YawAngle)
            {
                m_YawAngle = value;
                YawAxis.localEulerAngles = new Vector3(0f, m_YawAngle >= 0f ? Mathf.Lerp(MedianYawAngle, MaximumYawAngle, m_YawAngle) : Mathf.Lerp(MinimumYawAngle, MedianYawAngle, 1f + m_YawAngle), 0f);
            }
        }
    }

    /// <summary>
    /// Uses the same mapping as YawAngle, but the result is negated about local X, so positive
    /// angles tilt the axis upward.
    /// </summary>
    public float PitchAngle
    {
        get
        {
            return m_PitchAngle;
        }
        set
        {
            value = Mathf.Clamp(value, -1f, 1f);
            if (value != m_PitchAngle)
            {
                m_PitchAngle = value;
                PitchAxis.localEulerAngles = new Vector3(-(m_PitchAngle >= 0f ? Mathf.Lerp(MedianPitchAngle, MaximumPitchAngle, m_PitchAngle) : Mathf.Lerp(MinimumPitchAngle, MedianPitchAngle, 1f + m_PitchAngle)), 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Solves the two axes independently. When the target falls outside an axis's range, that axis
    /// is pinned to -1 or 1 and the method returns false.
    /// </summary>
    public bool LookAt(Vector3 TargetPosition)
    {
        bool completelySuccessful = true;
        Vector3 myPosition = transform.position;
        // Pitch comes from the height difference over the horizontal distance. Yaw comes from the
        // horizontal direction expressed in the yaw axis's parent space, so it is relative to the
        // rig's own heading.
        float heightDifference = TargetPosition.y - myPosition.y;
        Vector3 displacement = TargetPosition;
        displacement.y = myPosition.y;
        displacement -= myPosition;
        float displacementDistance = displacement.magnitude;
        displacement = YawAxis.parent.InverseTransformDirection(displacement.normalized).normalized;
        // A target 1 unit up and 1 unit away horizontally gives Atan2(1, 1) = 45 degrees.
        float pitchAngle = Mathf.Atan2(heightDifference, displacementDistance) * Mathf.Rad2Deg;
        if (pitchAngle < MinimumPitchAngle)
        {
            completelySuccessful = false;
            PitchAngle = -1f;
        }
        else
        {
            if (pitchAngle > MaximumPitchAngle)
            {
                completelySuccessful = false;
                PitchAngle = 1f;
            }
            else
            {
                // Inverts the PitchAngle mapping: angles at or above the median map into [0, 1],
                // those below it into [-1, 0).
                PitchAngle = pitchAngle >= MedianPitchAngle ? Mathf.InverseLerp(MedianPitchAngle, MaximumPitchAngle, pitchAngle) : Mathf.InverseLerp(MinimumPitchAngle, MedianPitchAngle, pitchAngle) - 1f;
            }
        }
        // Gives 0 along the parent's forward and positive to its right; a local direction of (1,
        // 0, 1) gives 45 degrees.
        float yawAngle = Mathf.Atan2(displacement.x, displacement.z) * Mathf.Rad2Deg;
        if (yawAngle < MinimumYawAngle)
        {
            completelySuccessful = false;
            YawAngle = -1f;
        }
        else
        {
            if (yawAngle > MaximumYawAngle)
            {
                completelySuccessful = false;
                YawAngle = 1f;
            }
            else
            {
                YawAngle = yawAngle >= MedianYawAngle ? Mathf.InverseLerp(MedianYawAngle, MaximumYawAngle, yawAngle) : Mathf.InverseLerp(MinimumYawAngle, MedianYawAngle, yawAngle) - 1f;
            }
        }
        return completelySuccessful;
    }

    /// <summary>
    /// Works on a copy of the shared material, so scrolling and tint affect only this mesh. The
    /// first vector property whose name contains "Color" (ignoring case) is used as the tint;
    /// without one, only the texture offset animates.
    /// </summary>
    private IEnumerator<YieldInstruction> MaterialAnimationCoroutine()
    {
        Material AnimatedMaterial = new Material(SpotMesh.sharedMaterial);
        SpotMesh.materials = new Material[] { AnimatedMaterial };
        bool HasTintColor = false;
        int TintColorId = 0;
        foreach (string PropertyName in AnimatedMaterial.GetPropertyNames(MaterialPropertyType.Vector))
        {
            if (PropertyName.IndexOf("Color", System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                TintColorId = Shader.PropertyToID(PropertyName);
                HasTintColor = true;
                break;
            }
        }
        while (true)
        {
            Vector2 Offset = AnimatedMaterial.mainTextureOffset;
            // Wrapping keeps each offset in [0, 1) while it scrolls indefinitely.
            Offset.x = Mathf.Repeat(Offset.x + SpotMeshAnimationSpeed.x * Time.deltaTime, 1f);
            Offset.y = Mathf.Repeat(Offset.y + SpotMeshAnimationSpeed.y * Time.deltaTime, 1f);
            AnimatedMaterial.mainTextureOffset = Offset;
            if (HasTintColor)
            {
                Color TintColor = AnimatedMaterial.GetColor(TintColorId);
                TintColor.a = Mathf.Lerp(MinimumSpotMeshTintAlpha, MaximumSpotMeshTintAlpha, m_LightIntensity);
                AnimatedMaterial.SetColor(TintColorId, TintColor);
            }
            yield return null;
        }
    }

    private float m_LightIntensity;

    private float m_YawAngle;

    private float m_PitchAngle;

    /// <summary>
    /// The fields start at -1 so each setter sees a change and applies 0: light off, mesh hidden,
    /// and both axes at their median angles.
    /// </summary>
    private void Awake()
    {
        m_LightIntensity = -1f;
        LightIntensity = 0f;
        m_YawAngle = -1f;
        YawAngle = 0f;
        m_PitchAngle = -1f;
        PitchAngle = 0f;
        if (SpotMesh != null)
        {
            StartCoroutine(MaterialAnimationCoroutine());
        }
    }
}
