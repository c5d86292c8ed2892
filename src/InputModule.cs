/*
 * Runs each frame as the event system's input module. After the standard module's own processing,
 * it refreshes a shared touch-based input state and passes it to each registered gesture processor
 * in registration order. The processor lists are static, so registration needs no instance and
 * every module shares one set of processors. Registration and removal are only queued. Process
 * applies removals, then additions, before it iterates, so a processor that changes the set from
 * inside its callback never alters the list being enumerated. The active list also decides which
 * raycast hits each input point keeps.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;
using System.Linq;

public class InputModule : StandaloneInputModule {
    public static TapProcessor Tap = new TapProcessor();
    public static DownProcessor Down = new DownProcessor();
    public static DragProcessor Drag = new DragProcessor();
    public static ReleaseProcessor Release = new ReleaseProcessor();
    public static HoverProcessor Hover = new HoverProcessor();
    public static MotionProcessor Motion = new MotionProcessor();
    public static ScrollProcessor Scroll = new ScrollProcessor();
    public static SwipeProcessor Swipe = new SwipeProcessor();
    public static PinchProcessor Pinch = new PinchProcessor();
    public static TwistProcessor Twist = new TwistProcessor();
    
    private static List<IInputProcessor> inputProcessors = new List<IInputProcessor>();
    /// <summary>
    /// These pending changes take effect only at the next Process call. Until then the active list
    /// is left untouched.
    /// </summary>
    private static List<IInputProcessor> addedProcessors = new List<IInputProcessor>();
    private static List<IInputProcessor> removedProcessors = new List<IInputProcessor>();

    private InputState inputState;

    protected override void Start() {
        inputState = new InputStateTouch();
    }

    public override void Process()
    {
        base.Process();
        // The state is refreshed before queued changes apply, so this frame's raycast culling
        // still uses the previous frame's processor list.
        inputState.Process(eventSystem);

        if (removedProcessors.Count > 0) {
            inputProcessors = inputProcessors.Except(removedProcessors).ToList();
            removedProcessors.Clear();
        }

        if (addedProcessors.Count > 0) {
            inputProcessors.AddRange(addedProcessors);
            addedProcessors.Clear();
        }

        foreach (IInputProcessor inputProcessor in inputProcessors) {
            inputProcessor.ProcessInput(inputState);
        }
    }

    public static void RegisterInputProcessor(IInputProcessor processor) {
        // A pending removal is cancelled, so the processor stays active. Duplicates are ignored
        // whether the processor is already active or still pending.
        if (removedProcessors.Remove(processor) || inputProcessors.Contains(processor) || addedProcessors.Contains(processor)) {
            return;
        }

        Logger.Log("Registering input processor for type: " + processor.GetType());
        addedProcessors.Add(processor);
    }

    public static void UnregisterInputProcessor(IInputProcessor processor) {
        // A processor that is only pending addition is not yet in the active list. In that case
        // this call returns without queueing anything for it.
        if (!inputProcessors.Contains(processor) || removedProcessors.Contains(processor)) {
            return;
        }

        Logger.Log("Unregistering input processor of type: " + processor.GetType());
        removedProcessors.Add(processor);
    }

    public static bool IsSubscribedForInputEvents(GameObject go) {
        foreach (IInputProcessor processor in inputProcessors) {
            if (processor.IsSubscribed(go)) {
                return true;
            }
        }

        return IsSubscribedForUnityEvents(go);
    }

    private static bool IsSubscribedForUnityEvents(GameObject go) {
        // True when the object has a component implementing any event-system handler interface.
        // Objects with standard UI handlers therefore keep their raycast hits even when no
        // processor subscribes to them.
        if (ExecuteEvents.CanHandleEvent<IEventSystemHandler>(go)) {
            return true;
        }

        return false;
    }
}
