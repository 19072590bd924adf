/*
 * Drives one action gauge in the HUD: a fill bar, a spinning ready marker, and a blinking action
 * icon with its key label. Each property setter updates its backing field and pushes the change to
 * the UI only when the value differs, so Awake seeds the fields with opposite values to force the
 * first refresh. GameEngine fills and drains CurrentLevel, sets IsReady, and switches ActionState
 * between Inactive, Available and Activated.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GaugeController : MonoBehaviour
{
    public Image IconImage;
    public Image BarImage;
    public Transform ReadyIcon;
    public Image ActionIcon;
    public Text ActionText;
    
    /// <summary>
    /// Clamps the value to 0..1 and scales the bar vertically by the level. Once a GaugeSetup is
    /// set, it also tints the bar from the setup's gradient at that level while keeping the bar's
    /// current alpha. For example, 1.3 is stored as 1 and shows a full bar.
    /// </summary>
    public float CurrentLevel
    {
        get { return m_CurrentLevel; }
        set 
        {
            value = Mathf.Clamp01(value);
            if (value != m_CurrentLevel)
            {
                m_CurrentLevel = value;
                if (null != m_GaugeSetup)
                {
                    var XColor = m_GaugeSetup.BarGradient.Evaluate(m_CurrentLevel);
                    XColor.a = BarImage.color.a;
                    BarImage.color = XColor;
                }

                BarImage.transform.localScale = new Vector3(1, m_CurrentLevel, 1);
            }
        }
    }

    public bool IsReady
    {
        get { return m_IsReady; }
        set 
        {
            // Showing the ready marker starts its spin coroutine if none is running; hiding the
            // marker stops the spin.
            if (value != m_IsReady)
            {
                m_IsReady = value;
                ReadyIcon.gameObject.SetActive(m_IsReady);

                // Animation
                if (m_IsReady)
                {
                    if (null == m_ReadyIconAnimationCoroutine)
                    {
                        m_ReadyIconAnimationCoroutine = StartCoroutine(ReadyIconAnimationCoroutine());
                    }
                }
                else if (null != m_ReadyIconAnimationCoroutine)
                {
                    StopCoroutine(m_ReadyIconAnimationCoroutine);
                    m_ReadyIconAnimationCoroutine = null;
                }
            }
        }
    }

    public string ActionTextContent
    {
        get { return ActionText.text; }
        set
        {
            // Null or empty input becomes an empty string; any other text is trimmed before
            // display.
            value = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
            ActionText.text = value;
        }
    }

    public enum ActionIconState
    {
        Inactive,
        Available,
        Activated,
    }

    /// <summary>
    /// Inactive hides the action icon and Available shows it fully, and both stop any blink.
    /// Activated starts the blink coroutine if none is running.
    /// </summary>
    public ActionIconState ActionState
    {
        get { return m_ActionState; }
        set
        {
            if (value != m_ActionState)
            {
                m_ActionState = value;                
                switch (m_ActionState)
                {
                    case ActionIconState.Inactive:
                        {
                            if (null != m_ActionIconAnimationCoroutine)
                            {
                                StopCoroutine(m_ActionIconAnimationCoroutine);
                                m_ActionIconAnimationCoroutine = null;
                            }
                            UpdateActionIconAlpha(0);
                            break;
                        }
                    case ActionIconState.Available:
                        {
                            if (null != m_ActionIconAnimationCoroutine)
                            {
                                StopCoroutine(m_ActionIconAnimationCoroutine);
                                m_ActionIconAnimationCoroutine = null;
                            }
                            UpdateActionIconAlpha(1);
                            break;
                        }
                    case ActionIconState.Activated:
                        {
                            if (null == m_ActionIconAnimationCoroutine)
                            {
                                m_ActionIconAnimationCoroutine = StartCoroutine(ActionIconAnimationCoroutine());
                            }
                            break;
                        }
                }
            }
        }
    }

    public GaugeSetup GaugeSetup
    {
        get { return m_GaugeSetup; }
        set 
        {
            // A new setup swaps the icon sprite and reapplies the current level. Setting the field
            // to -1 makes the CurrentLevel setter see a change and recolour the bar with the new
            // gradient.
            if (value != m_GaugeSetup)
            {
                m_GaugeSetup = value;
                if (null != m_GaugeSetup)
                {
                    IconImage.sprite = m_GaugeSetup.Icon;

                    // Bar level
                    float XSaveLevel = m_CurrentLevel;
                    m_CurrentLevel = -1;
                    CurrentLevel = XSaveLevel;
                }
            }
        }
    }

    /// <summary>
    /// Turns the ready marker 60 degrees per second about its forward axis until stopped.
    /// </summary>
    private IEnumerator ReadyIconAnimationCoroutine()
    {
        const float RotationSpeed = 60f;
        while (true)
        {
            yield return null;
            ReadyIcon.transform.Rotate(Vector3.forward, RotationSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Blinks the action icon in a 0.8-second cycle: a 0.1 s fade in, 0.4 s fully shown, a 0.1 s
    /// fade out and 0.2 s hidden, repeating until the state leaves Activated.
    /// </summary>
    private IEnumerator ActionIconAnimationCoroutine()
    {
        const float AnimationBlackDurationBeforeActive = 0.1f;
        const float AnimationWithIconTotalDuration = 0.4f;
        const float AnimationFinalBlackDurationBeforeInactive = 0.1f;
        const float AnimationWithAllBlackDuration = 0.2f;

        // Initial state
        UpdateActionIconAlpha(0);

        while (true)
        {
            // First step : black duration AnimationBlackDurationBeforeActive
            float XAccumulateTime = 0.0f;
            while (XAccumulateTime < AnimationBlackDurationBeforeActive)
            {
                yield return null;
                XAccumulateTime += Time.deltaTime;
                UpdateActionIconAlpha(XAccumulateTime / AnimationBlackDurationBeforeActive);                
            }
            // The last frame of a fade can step past the end value, so the explicit calls after
            // each loop snap alpha to exactly 1 or 0.
            UpdateActionIconAlpha(1);

            // Second step : fully plain icon with duration AnimationWithIconTotalDuration
            XAccumulateTime = 0.0f;
            while (XAccumulateTime < AnimationWithIconTotalDuration)
            {
                yield return null;
                XAccumulateTime += Time.deltaTime;
            }

            // Third step : icon to black duration AnimationFinalBlackDurationBeforeInactive
            XAccumulateTime = 0.0f;
            while (XAccumulateTime < AnimationFinalBlackDurationBeforeInactive)
            {
                yield return null;
                XAccumulateTime += Time.deltaTime;
                UpdateActionIconAlpha(1 - XAccumulateTime / AnimationFinalBlackDurationBeforeInactive);
            }
            UpdateActionIconAlpha(0);

            // Fourth step : all black duration AnimationWithAllBlackDuration
            XAccumulateTime = 0.0f;
            while (XAccumulateTime < AnimationWithAllBlackDuration)
            {
                yield return null;
                XAccumulateTime += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// A value of exactly 0 hides the icon object instead of fading it. Any other value sets the
    /// alpha of both the icon and the key label and shows the icon.
    /// </summary>
    private void UpdateActionIconAlpha(float Value)
    {
        if (0 == Value)
        {
            ActionIcon.gameObject.SetActive(false);
        }
        else
        {
            // Icon
            var XIconColor = ActionIcon.color;
            XIconColor.a = Value;
            ActionIcon.color = XIconColor;

            // Text
            var XTextColor = ActionText.color;
            XTextColor.a = Value;
            ActionText.color = XTextColor;

            // Activate
            ActionIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each backing field starts at a value other than its target (level -1, ready true, state
    /// Available). The setter calls below then detect a change and reset every UI part.
    /// </summary>
    private void Awake()
    {
        m_ReadyIconAnimationCoroutine = null;
        m_ActionIconAnimationCoroutine = null;
        m_GaugeSetup = null;
        m_CurrentLevel = -1;
        CurrentLevel = 0;
        m_IsReady = true;
        IsReady = false;
        m_ActionState = ActionIconState.Available;
        ActionState = ActionIconState.Inactive;        
    }

    private float m_CurrentLevel;
    private GaugeSetup m_GaugeSetup;
    private bool m_IsReady;
    private Coroutine m_ReadyIconAnimationCoroutine;
    private ActionIconState m_ActionState;
    private Coroutine m_ActionIconAnimationCoroutine;
}
