// Stand-in for the string-keyed event messenger the scripts broadcast through (AddListener, RemoveListener, Broadcast with 0 to 3 typed arguments, Cleanup).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger
{
    private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    static Messenger()
    {
        Engine.OnReset += Cleanup;
    }

    public static void AddListener(string eventType, Action handler) => Add(eventType, handler);
    public static void AddListener<T>(string eventType, Action<T> handler) => Add(eventType, handler);
    public static void AddListener<T, U>(string eventType, Action<T, U> handler) => Add(eventType, handler);
    public static void AddListener<T, U, V>(string eventType, Action<T, U, V> handler) => Add(eventType, handler);

    public static void RemoveListener(string eventType, Action handler) => Remove(eventType, handler);
    public static void RemoveListener<T>(string eventType, Action<T> handler) => Remove(eventType, handler);
    public static void RemoveListener<T, U>(string eventType, Action<T, U> handler) => Remove(eventType, handler);
    public static void RemoveListener<T, U, V>(string eventType, Action<T, U, V> handler) => Remove(eventType, handler);

    public static void Broadcast(string eventType)
    {
        if (Get(eventType) is Action action)
        {
            action();
        }
        else
        {
            Mismatch(eventType, typeof(Action));
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        if (Get(eventType) is Action<T> action)
        {
            action(arg1);
        }
        else
        {
            Mismatch(eventType, typeof(Action<T>));
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        if (Get(eventType) is Action<T, U> action)
        {
            action(arg1, arg2);
        }
        else
        {
            Mismatch(eventType, typeof(Action<T, U>));
        }
    }

    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        if (Get(eventType) is Action<T, U, V> action)
        {
            action(arg1, arg2, arg3);
        }
        else
        {
            Mismatch(eventType, typeof(Action<T, U, V>));
        }
    }

    /// <summary>Removes every listener.</summary>
    public static void Cleanup() => eventTable.Clear();

    private static void Add(string eventType, Delegate handler)
    {
        if (eventTable.TryGetValue(eventType, out Delegate existing) && existing != null && existing.GetType() != handler.GetType())
        {
            Debug.LogError("Messenger: listeners of " + eventType + " take " + existing.GetType().Name + ", not " + handler.GetType().Name);
            return;
        }
        eventTable[eventType] = Delegate.Combine(existing, handler);
    }

    private static void Remove(string eventType, Delegate handler)
    {
        if (eventTable.TryGetValue(eventType, out Delegate existing) && existing != null && existing.GetType() == handler.GetType())
        {
            Delegate rest = Delegate.Remove(existing, handler);
            if (rest == null)
            {
                eventTable.Remove(eventType);
            }
            else
            {
                eventTable[eventType] = rest;
            }
        }
    }

    private static Delegate Get(string eventType)
    {
        eventTable.TryGetValue(eventType, out Delegate d);
        return d;
    }

    private static void Mismatch(string eventType, Type sent)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d))
        {
            Debug.LogError("Messenger: " + eventType + " was broadcast as " + sent.Name + " but its listeners take " + d.GetType().Name);
        }
    }
}
