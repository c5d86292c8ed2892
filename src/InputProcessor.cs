using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Base of the gesture processors. Listeners are added globally or on a GameObject, and the
/// processor is registered with InputModule from its first listener until its last is removed.
/// Input is processed once a frame for all listeners; each event goes to the matching listeners
/// of its target, or to the matching global ones when the target has none.
/// </summary>
public abstract class InputProcessor<TListener, TEvent> : IInputProcessor
    where TListener : InputListener<TEvent>
    where TEvent : InputEvent {
    private List<TListener> globalListeners = new List<TListener>();
    private Dictionary<GameObject, List<TListener>> targetListeners = new Dictionary<GameObject, List<TListener>>();
    private bool dispatchCancelled;

    public void AddListener(TListener listener, GameObject target = null) {
        if (ReferenceEquals(target, null)) {
            globalListeners.Add(listener);
        } else {
            if (!targetListeners.ContainsKey(target)) {
                targetListeners.Add(target, new List<TListener>());
            }
            targetListeners[target].Add(listener);
        }

        InputModule.RegisterInputProcessor(this);
    }

    public void RemoveListener(TListener listener, GameObject target = null) {
        if (ReferenceEquals(target, null)) {
            globalListeners.Remove(listener);
        } else if (targetListeners.ContainsKey(target)) {
            targetListeners[target].Remove(listener);
            if (targetListeners[target].Count == 0) {
                targetListeners.Remove(target);
            }
        }

        if (globalListeners.Count == 0 && targetListeners.Count == 0) {
            InputModule.UnregisterInputProcessor(this);
        }
    }

    public void ProcessInput(InputState state) {
        // Processed once for all listeners, so no listener is passed.
        Process(null, state);
    }

    public bool IsSubscribed(GameObject go) {
        return go != null && targetListeners.ContainsKey(go);
    }

    /// <summary>
    /// Stops the event being dispatched from reaching any more listeners. Processors that track a
    /// gesture also drop it.
    /// </summary>
    public virtual void CancelAll() {
        dispatchCancelled = true;
    }

    protected virtual void Process(TListener listener, InputState state) {
        foreach (InputPoint point in state.GetInputPoints()) {
            ProcessPoint(listener, point);
        }
    }

    /// <summary>
    /// Processors that read points one at a time override this; the others override Process.
    /// </summary>
    protected virtual void ProcessPoint(TListener listener, InputPoint point) {
    }

    protected virtual bool DoesEventMatchListener(TListener listener, TEvent evt) {
        return true;
    }

    protected void Dispatch(TEvent evt, GameObject target) {
        evt.target = target;

        List<TListener> listeners;
        if (target == null || !targetListeners.TryGetValue(target, out listeners)) {
            listeners = globalListeners;
        }

        dispatchCancelled = false;
        // A copy, so listeners may be added or removed from a callback.
        foreach (TListener listener in listeners.ToArray()) {
            if (dispatchCancelled) {
                break;
            }

            if (DoesEventMatchListener(listener, evt)) {
                listener.callback(evt);
            }
        }
    }
}
