// Part of the stand-in for the Unity engine: UnityEngine.UI (Text, Dropdown), UnityEngine.EventSystems and UnityEngine.SceneManagement.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    /// <summary>Only its selected index: setting it calls nothing (the host sends the wired method itself).</summary>
    public class Dropdown : MonoBehaviour
    {
        public int value;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    /// <summary>Each frame it has its input module process input; RaycastAll casts through every live camera.</summary>
    public class EventSystem : MonoBehaviour
    {
        void Update()
        {
            StandaloneInputModule module = GetComponent<StandaloneInputModule>();
            if (module != null && module.isActiveAndEnabled) module.Process();
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Camera cam in Engine.cameras)
            {
                if (!cam.destroyed && cam.mEnabled && cam.gameObject.Live) hits.AddRange(Physics.RaycastAll(cam.ScreenPointToRay(eventData.position), Mathf.Infinity, Physics.AllLayers));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            foreach (RaycastHit hit in hits)
            {
                raycastResults.Add(new RaycastResult { gameObject = hit.collider.gameObject });
            }
        }
    }

    /// <summary>Needs an EventSystem beside it, which drives Process each frame; there are no UI selectables to feed.</summary>
    [RequireComponent(typeof(EventSystem))]
    public class StandaloneInputModule : MonoBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        protected virtual void Start() { }

        public virtual void Process() { }
    }

    public static class ExecuteEvents
    {
        /// <summary>True when an active, enabled component of the object implements the handler interface.</summary>
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            if (go == null) return false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return true;
            }
            return false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>As Application.LoadLevel: at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
    }
}
