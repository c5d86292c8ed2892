/*
 * Forwards scroll wheel deltas as untargeted events. Because the last delta is remembered, one
 * extra event with a zero delta is sent on the first idle frame after scrolling, which lets
 * listeners see the stop. After that, nothing is sent until the wheel moves again.
 */
using UnityEngine;

public class ScrollProcessor : InputProcessor<ScrollListener, ScrollEvent> {
    private Vector2 lastDelta = Vector2.zero;

    protected override void Process(ScrollListener listener, InputState state) {
        if (!IsScrolling(state.scrollDelta) && !IsScrolling(lastDelta)) {
            return;
        }
        
        ScrollEvent evt = new ScrollEvent();
        evt.delta = state.scrollDelta;
        Dispatch(evt, null);
        lastDelta = state.scrollDelta;
    }

    private bool IsScrolling(Vector2 scrollDelta) {
        if (scrollDelta.magnitude > 0f) {
            return true;
        }
        return false;
    }
}
