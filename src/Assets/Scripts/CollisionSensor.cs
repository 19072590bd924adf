/*
 * Relays Unity trigger callbacks on this object as one OnCollision event tagged Enter, Stay or
 * Exit. Each callback raises the event only when three things hold: its flag is set in
 * EventTypesToFollow, the other collider has no CollisionSensor of its own, and at least one
 * handler is subscribed.
 */
using UnityEngine;

public class CollisionSensor : MonoBehaviour
{
    [System.Flags]
    public enum EventType
    {
        None = 0,
        Enter = 1,
        Stay = 2,
        Exit = 4,

        EnterAndExit = Enter | Exit,
        EnterAndStay = Enter | Stay,
        StayAndExit = Stay | Exit,

        All = Enter | Stay | Exit,
    }

    /// <summary>
    /// Handlers receive the sensor itself, so one handler can serve several sensors and tell them
    /// apart.
    /// </summary>
    public delegate void OnCollisionMethod(CollisionSensor Sensor, EventType EventType, Collider Collider);

    public event OnCollisionMethod OnCollision;

    /// <summary>
    /// This bit mask is tested with &amp;. None silences all three callbacks and All passes every
    /// one; for example, EnterAndExit lets Enter and Exit through but drops Stay.
    /// </summary>
    public EventType EventTypesToFollow;

    private void OnTriggerEnter(Collider Other)
    {
        if (0 != (EventTypesToFollow & EventType.Enter)
            && null == Other.GetComponent<CollisionSensor>()
            && null != OnCollision)
        {
            OnCollision(this, EventType.Enter, Other);
        }
    }

    private void OnTriggerStay(Collider Other)
    {
        if (0 != (EventTypesToFollow & EventType.Stay)
            && null == Other.GetComponent<CollisionSensor>()
            && null != OnCollision)
        {
            OnCollision(this, EventType.Stay, Other);
        }
    }

    private void OnTriggerExit(Collider Other)
    {
        if (0 != (EventTypesToFollow & EventType.Exit)
            && null == Other.GetComponent<CollisionSensor>()
            && null != OnCollision)
        {
            OnCollision(this, EventType.Exit, Other);
        }
    }
}
