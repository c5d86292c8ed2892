public class DownProcessor : InputProcessor<DownListener, DownEvent> {
    protected override void ProcessPoint(DownListener listener, InputPoint point) {
        // Fires on the frame any button goes from up to down, at the object under the point.
        if (point.ClickedDown(InputKey.Any)) {
            DownEvent evt = new DownEvent();
            evt.position = point.position;
            evt.buttonsPressed = point.inputState;
            Dispatch(evt, point.GetTopTarget());
        }
    }

    protected override bool DoesEventMatchListener(DownListener listener, DownEvent evt) {
        if ((evt.buttonsPressed & listener.keyMask) == 0) {
            return false;
        }

        return true;
    }
}
