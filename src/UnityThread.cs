using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, in the next Update.
/// </summary>
public class UnityThread : MonoBehaviour
{
    private static UnityThread current;
    private static readonly List<Action> queue = new List<Action>();
    private int runCount;

    public static UnityThread Current
    {
        get
        {
            if (current == null)
            {
                current = new GameObject(nameof(UnityThread)).AddComponent<UnityThread>();
                DontDestroyOnLoad(current.gameObject);
            }
            return current;
        }
    }

    /// <summary>
    /// Queued and run actions, for the ad test panel.
    /// </summary>
    public string TestData
    {
        get
        {
            lock (queue)
            {
                return "Queued: " + queue.Count + ", Run: " + runCount;
            }
        }
    }

    public static void QueueOnMainThread(Action action)
    {
        _ = Current;
        lock (queue)
        {
            queue.Add(action);
        }
    }

    private void Update()
    {
        Action[] actions;
        lock (queue)
        {
            actions = queue.ToArray();
            queue.Clear();
        }
        foreach (Action action in actions)
        {
            runCount++;
            action();
        }
    }
}
