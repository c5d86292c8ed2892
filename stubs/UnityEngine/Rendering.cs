// Part of the stand-in for the Unity engine: the orthographic Camera, and Renderer, ParticleSystem, Animation, AudioClip, Gizmos (nothing is drawn).
namespace UnityEngine
{
    /// <summary>An orthographic camera looking along its forward axis; the view fills the host's screen.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        /// <summary>The enabled camera tagged "MainCamera" on an active scene object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera cam in Engine.cameras)
                {
                    if (!cam.destroyed && cam.mEnabled && cam.gameObject.tag == "MainCamera" && cam.gameObject.Live) return cam;
                }
                return null;
            }
        }

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        internal Bounds ViewBounds
        {
            get { return new Bounds(transform.position, new Vector3(orthographicSize * 2f * aspect, orthographicSize * 2f, float.PositiveInfinity)); }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
        }
    }

    /// <summary>Draws nothing; for OnBecameVisible/Invisible its box is a unit mesh scaled by the transform.</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        internal bool visible;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Emits nothing; keeps its lifetime setting.</summary>
    public class ParticleSystem : Component
    {
        public float startLifetime = 5f;

        public void Play(bool withChildren) { }
        public void Stop(bool withChildren) { }
    }

    /// <summary>Plays nothing.</summary>
    public class Animation : Behaviour
    {
        public void Play(string animation) { }
    }

    /// <summary>Holds no sound; Host.NewAudioClip makes one with a name and length.</summary>
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
