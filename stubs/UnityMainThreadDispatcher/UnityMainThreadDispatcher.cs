// Stand-in for the outside UnityMainThreadDispatcher script: runs work queued from any thread on the main thread, in Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static readonly object gate = new object();
    static readonly Queue<Action> queue = new Queue<Action>();
    static UnityMainThreadDispatcher instance;

    /// <summary>
    /// The dispatcher of the scene, made on a new GameObject when there is none.
    /// </summary>
    public static UnityMainThreadDispatcher Instance()
    {
        lock (gate)
        {
            if (instance == null)
            {
                instance = (UnityMainThreadDispatcher)FindObjectOfType(typeof(UnityMainThreadDispatcher));
                if (instance == null)
                {
                    instance = new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
                }
            }
            return instance;
        }
    }

    public void Enqueue(Action action)
    {
        if (action == null)
        {
            throw new ArgumentNullException("action");
        }
        lock (gate)
        {
            queue.Enqueue(action);
        }
    }

    public void Update()
    {
        Action[] actions;
        lock (gate)
        {
            actions = queue.ToArray();
            queue.Clear();
        }
        foreach (Action action in actions)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
