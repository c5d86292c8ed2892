/*
 * Base class for per-frame input snapshots. A subclass refreshes the input points in
 * ProcessInputState. Process then raycasts from each point's pixel position and keeps only hits on
 * objects that a registered processor or a standard event handler cares about. Processors read the
 * points and scrollDelta afterwards.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public abstract class InputState {
    public Vector2 scrollDelta = Vector2.zero;
    
    protected List<InputPoint> inputPoints = new List<InputPoint>();

    public void Process(EventSystem eventSystem) {
        ProcessInputState();

        List<RaycastResult> tmpRaycast = new List<RaycastResult>();
        foreach (InputPoint point in inputPoints) {
            PointerEventData data = new PointerEventData(eventSystem);
            data.position = point.position;
            tmpRaycast.Clear();
            eventSystem.RaycastAll(data, tmpRaycast);

            //cull results
            point.raycastResults.Clear();
            foreach (RaycastResult result in tmpRaycast) {
                // Hits keep the order RaycastAll returns, so GetTopTarget sees the first
                // subscribed object rather than the first object hit.
                if (InputModule.IsSubscribedForInputEvents(result.gameObject)) {
                    point.raycastResults.Add(result);
                }
            }
        }
    }

    public virtual InputPoint GetPrimaryInputPoint() {
        if (inputPoints.Count > 0) {
            return inputPoints[0];
        }

        return null;
    }

    public InputPoint GetInputPointById(int id) {
        foreach (InputPoint inputPoint in inputPoints) {
            if (inputPoint.id == id) {
                return inputPoint;
            }
        }

        return null;
    }

    public List<InputPoint> GetInputPoints() {
        // Returns the list itself, not a copy.
        return inputPoints;
    }

    public abstract void ProcessInputState();
}
