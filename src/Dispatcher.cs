using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs work on the main thread. Server answers arrive on the network receive thread; they queue
/// their handlers here with InvokeOnMainThread, and Update runs the queue once a frame, in the order
/// it was filled. One instance lives for the whole run (Core creates it, DontDestroyOnLoad).
/// </summary>
public class Dispatcher : MonoBehaviour
{
    public static Dispatcher instance;

    /// <summary>
    /// Set while a store or sign-in dialog of the system is open over the game, so the game knows
    /// that losing focus then is expected.
    /// </summary>
    public bool isIAPShown = false;

    private readonly object QueueLock = new object();
    private List<Action> PendingActions = new List<Action>();
    private List<Action> RunningActions = new List<Action>();

    void Awake()
    {
        // Only one dispatcher: a second one (a scene that holds its own) removes itself.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Safe to call from any thread. The action runs during the next Update of the dispatcher.
    /// </summary>
    public void InvokeOnMainThread(Action action)
    {
        if (action == null)
            return;

        lock (QueueLock)
        {
            PendingActions.Add(action);
        }
    }

    void Update()
    {
        // The queue is swapped out under the lock, so actions queued while these run (also from
        // the actions themselves) wait for the next frame.
        lock (QueueLock)
        {
            List<Action> swap = RunningActions;
            RunningActions = PendingActions;
            PendingActions = swap;
        }

        for (int i = 0; i < RunningActions.Count; i++)
        {
            try
            {
                RunningActions[i]();
            }
            catch (Exception ex)
            {
                // One failing handler must not drop the ones queued after it.
                Debug.LogException(ex);
            }
        }
        RunningActions.Clear();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
