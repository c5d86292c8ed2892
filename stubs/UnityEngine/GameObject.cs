// Part of the stand-in for the Unity engine: GameObject and Transform (the object tree, active states, component lookups).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a tree of objects linked through Transform.parentTransform and children, and every
    /// constructor registers the new object in Engine.objects. Active checks and parent lookups
    /// walk up that chain, while child lookups recurse down it and prune inactive branches unless
    /// includeInactive is set. Live adds the rule that the root must be neither a prefab nor
    /// destroyed, and Find relies on it.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isPrefab;
        internal bool dontDestroy;

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            transform = new Transform();
            Engine.Attach(this, transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when a tag is set that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; }
        /// <summary>
        /// Any int is accepted here, unlike Unity, which logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                {
                    if (!t.gameObject.active) return false;
                }
                return true;
            }
        }

        /// <summary>Active in the hierarchy and part of a scene (not a prefab), so woken, updated and found.</summary>
        internal bool Live
        {
            get
            {
                for (Transform t = transform; ; t = t.parentTransform)
                {
                    if (!t.gameObject.active) return false;
                    if (t.parentTransform == null) return !t.gameObject.isPrefab && !destroyed;
                }
            }
        }

        internal bool IsPrefab { get { return transform.root.gameObject.isPrefab; } }

        public void SetActive(bool value) { Engine.SetActive(this, value); }

        public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default(T);
        }

        public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T found) list.Add(found);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.active) return;
            foreach (Component c in go.components)
            {
                if (c is T found) list.Add(found);
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, list, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            T[] all = GetComponentsInParent<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>Calls the method on every MonoBehaviour of this object and its children that are active.</summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (Transform t in GetComponentsInChildren<Transform>())
            {
                received |= Engine.Send(t.gameObject, methodName, parameter);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>The first active scene object with this name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (go.name == name && !go.destroyed && go.Live) return go;
            }
            return null;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 mLocalPosition;
        Quaternion mLocalRotation = Quaternion.identity;
        Vector3 mLocalScale = Vector3.one;

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 position
        {
            get { return parentTransform == null ? mLocalPosition : parentTransform.TransformPoint(mLocalPosition); }
            set { mLocalPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? mLocalRotation : parentTransform.rotation * mLocalRotation; }
            set { mLocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>The product of the scales up the tree (rotation ignored).</summary>
        public Vector3 lossyScale { get { return parentTransform == null ? mLocalScale : Vector3.Scale(parentTransform.lossyScale, mLocalScale); } }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays) { Engine.SetParent(this, parent, worldPositionStays); }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = mLocalRotation * Vector3.Scale(mLocalScale, point) + mLocalPosition;
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentTransform != null) point = parentTransform.InverseTransformPoint(point);
            return Engine.Divide(Quaternion.Inverse(mLocalRotation) * (point - mLocalPosition), mLocalScale);
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
