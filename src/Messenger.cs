/*
 * Static event hub that maps a string event name to one combined delegate, shared by the whole
 * process. Adding combines a listener into the entry and removing takes it back out; the entry is
 * deleted once it is empty. Broadcast invokes the listeners whose type matches the call, and
 * returns silently when the event has no entry. Cleanup drops every listener at once.
 */
using System;
using System.Collections.Generic;

public static class Messenger
{
    private static Dictionary<string, Delegate> _eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Action handler)
    {
        AddDelegate(eventType, handler);
    }

    public static void AddListener<T>(string eventType, Action<T> handler)
    {
        AddDelegate(eventType, handler);
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        RemoveDelegate(eventType, handler);
    }

    public static void RemoveListener<T>(string eventType, Action<T> handler)
    {
        RemoveDelegate(eventType, handler);
    }

    public static void Broadcast(string eventType)
    {
        Delegate d;
        if (!_eventTable.TryGetValue(eventType, out d))
        {
            return;
        }
        // GetInvocationList returns a snapshot, so listeners added or removed during a broadcast
        // do not change the current pass.
        foreach (Delegate handler in d.GetInvocationList())
        {
            Action action = handler as Action;
            if (action != null)
            {
                action();
            }
        }
    }

    public static void Broadcast<T>(string eventType, T arg)
    {
        Delegate d;
        if (!_eventTable.TryGetValue(eventType, out d))
        {
            return;
        }
        foreach (Delegate handler in d.GetInvocationList())
        {
            Action<T> typedAction = handler as Action<T>;
            if (typedAction != null)
            {
                typedAction(arg);
                continue;
            }
            // Lets Broadcast<T> also reach listeners that were added without an argument.
            Action action = handler as Action;
            if (action != null)
            {
                action();
            }
        }
    }

    public static void Cleanup()
    {
        _eventTable.Clear();
    }

    private static void AddDelegate(string eventType, Delegate handler)
    {
        Delegate d;
        _eventTable.TryGetValue(eventType, out d);
        // A missing key leaves d null, and Delegate.Combine with null returns the handler alone.
        // Combining with a delegate of a different type throws ArgumentException, so one event
        // name keeps one signature.
        _eventTable[eventType] = Delegate.Combine(d, handler);
    }

    private static void RemoveDelegate(string eventType, Delegate handler)
    {
        Delegate d;
        if (!_eventTable.TryGetValue(eventType, out d))
        {
            return;
        }
        // Delegate.Remove drops the last matching occurrence, so a listener added twice must be
        // removed twice.
        d = Delegate.Remove(d, handler);
        if (d == null)
        {
            _eventTable.Remove(eventType);
        }
        else
        {
            _eventTable[eventType] = d;
        }
    }
}
