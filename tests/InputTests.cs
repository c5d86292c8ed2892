/*
 * Exercises the gesture processors in two ways. One test goes end to end through InputModule's
 * static processors in the running scene. The others run a single processor by feeding touch or
 * mouse frames into a fresh input state. Finger builds the touches and Frame advances one frame in
 * a fixed order: host input, host step, state read, then processor. The end-to-end test registers
 * its listeners on the shared InputModule and removes every one of them in a finally block, so
 * none stays attached after it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The gesture processors: through InputModule in the running Main scene, and each gesture's rule
/// fed frame by frame through InputStateTouch (or InputStateMouse) with the engine's input.
/// </summary>
public class InputTests
{
    /// <summary>
    /// Only the finger id and screen position are set; every other field keeps the default of a
    /// newly constructed Touch.
    /// </summary>
    static Touch Finger(int id, float x, float y)
    {
        Touch touch = new Touch();
        touch.fingerId = id;
        touch.position = new Vector2(x, y);
        return touch;
    }

    /// <summary>
    /// One frame of the fingers given (none lifts them all), read by the state and the processor.
    /// </summary>
    static void Frame(InputState state, IInputProcessor processor, params Touch[] fingers)
    {
        // The touches go to the host before it steps, and the state reads before the processor
        // runs, so the processor sees this frame's fingers rather than the previous frame's.
        Host.SetTouches(fingers);
        Host.Step(Commands.FrameTime);
        state.ProcessInputState();
        processor.ProcessInput(state);
    }

    [Fact]
    public void Gestures_InputModuleSendsTouchGesturesToTheObjectUnderThem()
    {
        Game.ToPlayScreen();
        GameObject target = new GameObject("Target");
        // The target sits at the world point under screen pixel (640, 360), ten units from the
        // camera. That is where the first finger lands, so the touch falls on its 3 by 3 collider.
        target.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(640f, 360f, 10f));
        target.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 1f);
        List<string> heard = new List<string>();
        // The tap and down callbacks record whether the event's target is the object, so a wrong
        // target shows up as "False" in the recorded list.
        TapListener tap = new TapListener() { callback = e => heard.Add("tap " + (e.target == target)) };
        DownListener down = new DownListener() { callback = e => heard.Add("down " + (e.target == target)) };
        DragListener drag = new DragListener() { callback = e => heard.Add("drag") };
        ReleaseListener release = new ReleaseListener() { callback = e => heard.Add("release") };
        HoverListener hover = new HoverListener() { callback = e => heard.Add("hover " + e.isOver) };
        SwipeListener swipe = new SwipeListener() { direction = SwipeDirection.Right, callback = e => heard.Add("swipe " + e.direction) };
        MotionListener motion = new MotionListener() { state = MotionState.Moving, callback = e => heard.Add("moving") };
        InputModule.Tap.AddListener(tap, target);
        InputModule.Down.AddListener(down, target);
        InputModule.Drag.AddListener(drag, target);
        // Release and Motion are registered without a target object, unlike the others, and their
        // callbacks never look at the target.
        InputModule.Release.AddListener(release);
        InputModule.Hover.AddListener(hover, target);
        InputModule.Swipe.AddListener(swipe, target);
        InputModule.Motion.AddListener(motion);
        try
        {
            Commands.Frame();
            Host.SetTouches(Finger(0, 640f, 360f));
            Game.Do("wait 0.1");
            Host.SetTouches();
            Game.Do("wait 0.1");
            // Moving and hover-off entries are filtered out, so this checks only the order: down,
            // hover on, tap, release.
            Assert.Equal(new[] { "down True", "hover True", "tap True", "release" }, heard.Where(h => h != "moving" && h != "hover False"));

            // Removed and added back before the next frame, the release processor stays registered.
            InputModule.Release.RemoveListener(release);
            InputModule.Release.AddListener(release);
            heard.Clear();
            // Eleven frames, i from 0 to 10, move the finger 20 pixels each, from 640 to 840. The
            // ten moves after the first frame are the ten drags counted below, and the 200-pixel
            // rightward stroke gives exactly one right swipe.
            for (int i = 0; i <= 10; i++)
            {
                Host.SetTouches(Finger(0, 640f + 20f * i, 360f));
                Commands.Frame();
            }
            Host.SetTouches();
            Game.Do("wait 0.1");
            Assert.Equal("down True", heard.First());
            Assert.Equal(10, heard.Count(h => h == "drag"));
            Assert.Equal(1, heard.Count(h => h == "swipe Right"));
            Assert.Contains("moving", heard);
            Assert.Contains("hover False", heard);
            Assert.Equal("release", heard.Last());
            // Held for eleven frames and moved 200 pixels, the touch is expected to produce no
            // tap.
            Assert.DoesNotContain("tap True", heard);
        }
        finally
        {
            // Every listener is removed, including the release listener that was re-added, even
            // when an assertion above throws.
            InputModule.Tap.RemoveListener(tap, target);
            InputModule.Down.RemoveListener(down, target);
            InputModule.Drag.RemoveListener(drag, target);
            InputModule.Release.RemoveListener(release);
            InputModule.Hover.RemoveListener(hover, target);
            InputModule.Swipe.RemoveListener(swipe, target);
            InputModule.Motion.RemoveListener(motion);
        }
    }

    [Theory]
    [InlineData(1f, 0f, SwipeDirection.Right)]
    [InlineData(-1f, 0f, SwipeDirection.Left)]
    public void Swipe_DirectionIsTheWedgeOfTheStroke(float dx, float dy, SwipeDirection expected)
    {
        Game.Fresh();
        SwipeProcessor processor = new SwipeProcessor();
        InputStateTouch state = new InputStateTouch();
        List<SwipeEvent> events = new List<SwipeEvent>();
        // The listener's direction is the value 255 rather than one named direction, and both the
        // right and the left stroke are expected to reach it.
        processor.AddListener(new SwipeListener() { direction = (SwipeDirection)255, callback = events.Add });
        // Eight frames move the finger 15 pixels each along (dx, dy). For dx 1 it goes from 640 to
        // 745, a 105-pixel stroke, well above the 25-pixel distance asserted below.
        for (int i = 0; i < 8; i++)
        {
            Frame(state, processor, Finger(0, 640f + 15f * dx * i, 360f + 15f * dy * i));
        }
        // The empty frame lifts the finger, ending the stroke before the events are checked.
        Frame(state, processor);
        Assert.Single(events);
        Assert.Equal(expected, events[0].direction);
        Assert.True(events[0].distance >= 25f);
    }

    [Theory]
    [InlineData(0, 0f, true)]
    [InlineData(30, 0f, false)]
    [InlineData(0, 40f, false)]
    public void Tap_FiresOnReleaseWithinDurationAndMoveTolerance(int heldFrames, float moved, bool expected)
    {
        Game.Fresh();
        TapProcessor processor = new TapProcessor();
        InputStateTouch state = new InputStateTouch();
        List<TapEvent> taps = new List<TapEvent>();
        // The cases are checked against these limits. No extra frames and no move is a tap. Thirty
        // extra held frames are expected to pass the 0.3-second limit. A 40-pixel move exceeds the
        // 20-pixel tolerance. The last two give no tap.
        processor.AddListener(new TapListener() { maxTapDuration = 0.3f, moveTolerance = 20f, callback = taps.Add });
        Frame(state, processor, Finger(0, 600f, 300f));
        for (int i = 0; i < heldFrames; i++)
        {
            Frame(state, processor, Finger(0, 600f, 300f));
        }
        // The move is applied on the last held frame, so the offset is already there when the
        // finger lifts on the next frame.
        Frame(state, processor, Finger(0, 600f + moved, 300f));
        Frame(state, processor);
        Assert.Equal(expected, taps.Count == 1);
    }

    [Theory]
    [InlineData(15f, PinchDirection.Out)]
    [InlineData(-15f, PinchDirection.In)]
    public void Pinch_TwoFingersMovingApartOrTogether(float step, PinchDirection expected)
    {
        Game.Fresh();
        PinchProcessor processor = new PinchProcessor();
        InputStateTouch state = new InputStateTouch();
        List<PinchEvent> events = new List<PinchEvent>();
        processor.AddListener(new PinchListener() { pinchDirection = expected, callback = events.Add });
        for (int i = 0; i < 8; i++)
        {
            // The fingers start 480 pixels apart and each moves step pixels per frame, so the gap
            // changes by 30 per frame. With step 15 it reaches 690 on the eighth frame; with -15
            // the fingers end at 505 and 775, a gap of 270.
            Frame(state, processor, Finger(0, 400f - step * i, 360f), Finger(1, 880f + step * i, 360f));
        }
        Assert.True(events.Count >= 3);
        // The gap changes by the same amount every frame, so every event's delta must match the
        // last one to two decimal places.
        Assert.All(events, e => Assert.Equal(events.Last().delta, e.delta, 2));
        Assert.Equal(expected, events.Last().pinchDirection);
        Assert.Equal(expected == PinchDirection.Out, events.Last().pinchGap > events[events.Count - 2].pinchGap);
    }

    [Fact]
    public void Motion_TimeInStateCountsFromWhenThePointLands()
    {
        Game.Fresh();
        // The host clock runs five seconds before the processor exists, so the time in a state
        // must be counted from when the finger lands, not from the clock's start.
        Host.Step(5f);
        MotionProcessor processor = new MotionProcessor();
        InputStateTouch state = new InputStateTouch();
        List<MotionEvent> events = new List<MotionEvent>();
        // Both states are listened for with a 0.2-second delay, so a report from either would
        // appear in events.
        processor.AddListener(new MotionListener() { state = MotionState.Stationary | MotionState.Moving, delay = 0.2f, callback = events.Add });
        // A finger resting at the corner, then one moving from its first frame: each is too short.
        for (int i = 0; i < 6; i++)
        {
            Frame(state, processor, Finger(0, 0f, 0f));
        }
        // The empty frame lifts the first finger before the second one lands.
        Frame(state, processor);
        for (int i = 0; i < 6; i++)
        {
            Frame(state, processor, Finger(1, 400f + 10f * i, 360f));
        }
        // Neither finger stays in a state past the delay counted from its landing, so nothing
        // fires.
        Assert.Empty(events);
    }

    [Theory]
    [InlineData(6f, TwistDirection.CounterClockwise)]
    [InlineData(-6f, TwistDirection.Clockwise)]
    public void Twist_TwoFingersTurningPastTheThreshold(float degreesPerFrame, TwistDirection expected)
    {
        Game.Fresh();
        TwistProcessor processor = new TwistProcessor();
        InputStateTouch state = new InputStateTouch();
        List<TwistEvent> events = new List<TwistEvent>();
        processor.AddListener(new TwistListener() { twistDirection = expected, rotationThreshold = 20f, callback = events.Add });
        for (int i = 0; i < 10; i++)
        {
            // The two fingers sit opposite each other on a 150-pixel circle around (640, 360) and
            // turn degreesPerFrame each frame. Over i from 0 to 9 the pair turns 54 degrees, past
            // the 20-degree threshold.
            float angle = degreesPerFrame * i * Mathf.Deg2Rad;
            Vector2 offset = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * 150f;
            Frame(state, processor, Finger(0, 640f + offset.x, 360f + offset.y), Finger(1, 640f - offset.x, 360f - offset.y));
        }
        Assert.NotEmpty(events);
        // The two totals are summed, so every event must come after at least 20 degrees of turning
        // in either direction.
        Assert.All(events, e => Assert.True(e.totalClockwiseRotation + e.totalCounterClockwiseRotation >= 20f));
        Assert.Equal(expected, events.Last().twistDirection);
        // In this test a positive totalRotation goes with counterclockwise and a negative one with
        // clockwise.
        Assert.Equal(expected == TwistDirection.CounterClockwise, events.Last().totalRotation > 0f);
    }

    [Fact]
    public void Mouse_LeftButtonDownAndReleaseOnOnePointAndScrollEndsWithAZeroEvent()
    {
        Game.Fresh();
        InputStateMouse state = new InputStateMouse();
        DownProcessor down = new DownProcessor();
        ReleaseProcessor release = new ReleaseProcessor();
        List<InputKey> heard = new List<InputKey>();
        down.AddListener(new DownListener() { keyMask = InputKey.Primary, callback = e => heard.Add(e.buttonsPressed) });
        release.AddListener(new ReleaseListener() { callback = e => heard.Add(e.buttonsReleased) });
        // Four frames at one point give up, down, down, up: one press and one release.
        foreach (bool pressed in new[] { false, true, true, false })
        {
            Host.SetMouse(new Vector3(100f, 100f, 0f), pressed);
            Host.Step(Commands.FrameTime);
            state.ProcessInputState();
            down.ProcessInput(state);
            release.ProcessInput(state);
        }
        // Both the down and the release report Any combined with Primary.
        Assert.Equal(new[] { InputKey.Any | InputKey.Primary, InputKey.Any | InputKey.Primary }, heard);
        // The pointer stays at one position, so the state holds a single input point.
        Assert.Single(state.GetInputPoints());

        ScrollProcessor scroll = new ScrollProcessor();
        List<float> scrolled = new List<float>();
        scroll.AddListener(new ScrollListener() { callback = e => scrolled.Add(e.delta.y) });
        foreach (float delta in new[] { 0f, 0.5f, 0f, 0f })
        {
            // The scroll delta is set on the state directly, with no host step or state read, so
            // only the scroll processor is exercised.
            state.scrollDelta = new Vector2(0f, delta);
            scroll.ProcessInput(state);
        }
        // The deltas 0, 0.5, 0, 0 give two events: the 0.5 scroll, then one zero that ends it. The
        // leading and trailing zeros report nothing.
        Assert.Equal(new[] { 0.5f, 0f }, scrolled);
    }
}
