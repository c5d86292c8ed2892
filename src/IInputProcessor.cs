using UnityEngine;

/// <summary>
/// What InputModule needs of a processor: run it on each frame's input, and ask whether an object
/// has listeners, so raycasts keep only hits that someone listens to.
/// </summary>
public interface IInputProcessor {
    void ProcessInput(InputState state);
    bool IsSubscribed(GameObject go);
}
