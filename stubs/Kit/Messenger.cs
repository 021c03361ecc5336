// Stands in for the helper library's Messenger: a static event bus keyed by name.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger
{
    static readonly Dictionary<string, List<Action>> listeners = new Dictionary<string, List<Action>>();

    static Messenger()
    {
        Host.OnReset += () => listeners.Clear();
    }

    public static void AddListener(string eventName, Action handler)
    {
        List<Action> list;
        if (!listeners.TryGetValue(eventName, out list))
            listeners[eventName] = list = new List<Action>();
        list.Add(handler);
    }

    // Removing a handler that was never added does nothing.
    public static void RemoveListener(string eventName, Action handler)
    {
        List<Action> list;
        if (listeners.TryGetValue(eventName, out list))
            list.Remove(handler);
    }

    // Calls the handlers added under that name; a handler may add or remove handlers meanwhile:
    // one removed before its turn is not called, one added is called from the next dispatch.
    public static void DispatchEvent(string eventName)
    {
        List<Action> list;
        if (!listeners.TryGetValue(eventName, out list))
            return;
        foreach (Action handler in list.ToArray())
        {
            if (list.Contains(handler))
                handler();
        }
    }
}
