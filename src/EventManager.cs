using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Named events kept in static state, so listeners can subscribe in OnEnable at scene load before
/// any other object exists.
/// </summary>
public static class EventManager
{
    private static Dictionary<string, UnityEvent> eventDictionary = new Dictionary<string, UnityEvent>();

    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent;
        if (!eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent = new UnityEvent();
            eventDictionary.Add(eventName, thisEvent);
        }
        thisEvent.AddListener(listener);
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    /// <summary>
    /// Calls every listener of the event; a name nobody listens to does nothing.
    /// </summary>
    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
}
