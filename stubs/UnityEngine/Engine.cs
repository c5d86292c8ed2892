// Part of the stand-in for the Unity engine: the core (registry, messages by reflection, frame loop, destroys, level loads, cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string methodName;
            public float due;
        }

        sealed class SceneEntry
        {
            public int index;
            public Action build;
        }

        internal static int lastId;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Renderer> renderers = new List<Renderer>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<MonoBehaviour> needStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, SceneEntry> scenes = new Dictionary<string, SceneEntry>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static bool building;
        internal static string levelName = "";
        internal static int levelIndex;
        static string pendingLevel;

        internal static double time, fixedTime, unscaledTime;
        internal static float deltaTime, timeScale = 1f, fixedDeltaTime = 0.02f;
        internal static int frameCount;
        internal static bool inFixed;
        /// <summary>
        /// These values are fixed here; Unity's Screen reports the real display or window size.
        /// </summary>
        internal const int screenWidth = 1280, screenHeight = 720;

        // ---- scenes and the frame loop ----

        internal static void RegisterScene(string name, Action build)
        {
            if (scenes.TryGetValue(name, out SceneEntry entry)) entry.build = build;
            else scenes[name] = new SceneEntry { index = scenes.Count, build = build };
        }

        internal static void Step(float dt)
        {
            frameCount++;
            Input.BeginFrame();
            unscaledTime += dt;
            // No cap applies to deltaTime here; Unity limits it by Time.maximumDeltaTime. So a 1 s
            // step runs 50 FixedUpdates at 0.02 s each here, where Unity runs fewer.
            deltaTime = dt * timeScale;
            time += deltaTime;

            while (fixedTime + fixedDeltaTime <= time + 1e-7)
            {
                fixedTime += fixedDeltaTime;
                inFixed = true;
                try
                {
                    RunStarts();
                    RunPhase("FixedUpdate");
                    Physics.Simulate(fixedDeltaTime);
                }
                finally
                {
                    inFixed = false;
                }
            }

            RunStarts();
            RunPhase("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Ready) c.Step();
            }
            RunInvokes();
            RunPhase("LateUpdate");
            UpdateVisibility();

            coroutines.RemoveAll(c => c.done || c.stopped);
            ProcessDestroys();
            if (pendingLevel != null) LoadLevelNow(pendingLevel);
        }

        static void RunStarts()
        {
            if (needStart.Count == 0) return;
            MonoBehaviour[] list = needStart.ToArray();
            needStart.Clear();
            foreach (MonoBehaviour mb in list)
            {
                if (mb.destroyed || mb.started) continue;
                if (mb.mEnabled && mb.gameObject.Live)
                {
                    mb.started = true;
                    Call(mb, "Start", null, false);
                }
                else
                {
                    needStart.Add(mb);
                }
            }
        }

        /// <summary>Behaviours activated during the phase wait for the next frame's.</summary>
        static void RunPhase(string message)
        {
            foreach (MonoBehaviour mb in behaviours.FindAll(b => b.started && b.mEnabled && !b.destroyed && b.gameObject.Live))
            {
                if (mb.mEnabled && !mb.destroyed && mb.gameObject.Live) Call(mb, message, null, false);
            }
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke invoke in invokes.ToArray())
            {
                if (!invokes.Contains(invoke)) continue;
                if (invoke.target.destroyed)
                {
                    invokes.Remove(invoke);
                }
                else if (Time.time >= invoke.due && invoke.target.gameObject.Live)
                {
                    invokes.Remove(invoke);
                    if (!Call(invoke.target, invoke.methodName, null, false))
                    {
                        Debug.LogError("Trying to Invoke method: " + invoke.target.GetType().Name + "." + invoke.methodName + " couldn't be called.");
                    }
                }
            }
        }

        /// <summary>A renderer is visible while its box (position, scaled unit size) overlaps the main camera's view.</summary>
        static void UpdateVisibility()
        {
            // Only Camera.main counts, by box overlap; Unity sends these messages when a renderer
            // enters or leaves the view of any camera, the scene view included.
            Camera cam = Camera.main;
            foreach (Renderer r in renderers.ToArray())
            {
                if (r.destroyed) continue;
                bool visible = r.enabled && cam != null && r.gameObject.Live && cam.ViewBounds.Intersects(r.bounds);
                if (visible == r.visible) continue;
                r.visible = visible;
                if (r.gameObject.activeInHierarchy) Send(r.gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible", null);
            }
        }

        internal static void LoadLevelNow(string name)
        {
            pendingLevel = null;
            if (!scenes.TryGetValue(name, out SceneEntry scene))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parentTransform == null && !go.isPrefab && !go.dontDestroy) DestroyNow(go);
            }
            Compact();
            levelName = name;
            levelIndex = scene.index;
            building = true;
            try
            {
                scene.build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parentTransform == null) Activate(go);
            }
            SendToAll("OnLevelWasLoaded", levelIndex);
        }

        internal static void RequestLevel(string name) { pendingLevel = name; }

        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.awoken && !mb.destroyed && mb.gameObject.Live) Call(mb, message, arg, true);
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            bodies.Clear();
            renderers.Clear();
            cameras.Clear();
            coroutines.Clear();
            invokes.Clear();
            resources.Clear();
            needStart.Clear();
            pendingDestroys.Clear();
            scenes.Clear();
            building = false;
            levelName = "";
            levelIndex = 0;
            pendingLevel = null;
            time = fixedTime = unscaledTime = 0;
            deltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            Input.Reset();
            Physics.Reset();
            Random.InitState(0);
        }

        // ---- components, activation and messages ----

        internal static void Attach(GameObject go, Component c)
        {
            c.mGameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Collider col) colliders.Add(col);
            else if (c is Rigidbody rb) bodies.Add(rb);
            else if (c is Renderer r) renderers.Add(r);
            else if (c is Camera cam) cameras.Add(cam);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent is added here; Unity also adds the
                // second and third types it names.
                if (go.GetComponent(required.m_Type0) == null) AddComponent(go, required.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (c is MonoBehaviour mb) Wake(mb);
            return c;
        }

        /// <summary>Awake once, then OnEnable, for a behaviour of a live object (not while a scene builder runs).</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (building || mb.destroyed || !mb.gameObject.Live) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                needStart.Add(mb);
                Call(mb, "Awake", null, false);
                if (!mb.gameObject.Live) return;
            }
            if (mb.mEnabled && !mb.enabledState)
            {
                mb.enabledState = true;
                Call(mb, "OnEnable", null, false);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledState) return;
            mb.enabledState = false;
            Call(mb, "OnDisable", null, false);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.mEnabled) Wake(mb);
            else Disable(mb);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value) return;
            bool was = go.activeInHierarchy;
            go.active = value;
            if (value) Activate(go);
            else if (was) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (!building && go.Live) ActivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (!go.active || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) ActivateTree(child.gameObject);
        }

        /// <summary>OnDisable for the enabled behaviours below; deactivation also stops their coroutines.</summary>
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    foreach (Coroutine co in mb.routines.ToArray()) co.Stop();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active) Deactivate(child.gameObject);
            }
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, t.parentTransform)) return;
            for (Transform p = parent; p != null; p = p.parentTransform)
            {
                if (ReferenceEquals(p, t)) return;
            }
            GameObject go = t.gameObject;
            bool was = go.activeInHierarchy;
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            if (t.parentTransform != null) t.parentTransform.children.Remove(t);
            t.parentTransform = parent;
            if (parent != null) parent.children.Add(t);
            if (worldPositionStays)
            {
                t.position = position;
                t.rotation = rotation;
                t.localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
            }
            if (go.activeInHierarchy) Activate(go);
            else if (was) Deactivate(go);
        }

        internal static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
        }

        /// <summary>The method of that name at any access level, searched up the class chain; one taking an argument is preferred when one is given.</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            (Type, string, bool) key = (type, name, withArg);
            if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo none = null, one = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int count = m.GetParameters().Length;
                    if (count == 0 && none == null) none = m;
                    else if (count == 1 && one == null) one = m;
                }
                found = withArg ? one ?? none : none ?? one;
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message; a method returning IEnumerator runs as a coroutine. Exceptions are logged, as Unity does.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            MethodInfo method = FindMethod(mb.GetType(), name, withArg);
            if (method == null) return false;
            try
            {
                ParameterInfo[] ps = method.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    Type p = ps[0].ParameterType;
                    args = new[] { arg ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
                }
                if (method.Invoke(mb, args) is IEnumerator routine) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed) received |= Call(mb, name, arg, arg != null);
            }
            return received;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(mb, routine, methodName);
            mb.routines.Add(co);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static List<T> Find<T>(bool includeInactive) where T : Object
        {
            List<T> list = new List<T>();
            foreach (GameObject go in objects)
            {
                if (go.destroyed || (includeInactive ? go.IsPrefab : !go.Live)) continue;
                if (go is T g) list.Add(g);
                foreach (Component c in go.components)
                {
                    if (c is T found && !c.destroyed) list.Add(found);
                }
            }
            return list;
        }

        // ---- destroying ----

        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj == null) return;
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                List<KeyValuePair<Object, double>> due = pendingDestroys.FindAll(p => p.Value <= time);
                if (due.Count == 0) break;
                pendingDestroys.RemoveAll(p => p.Value <= time);
                foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
            }
            Compact();
        }

        /// <summary>OnDisable, then OnDestroy (for woken behaviours), then the objects read as null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed || obj.dying) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) tree.Add(t.gameObject);
                foreach (GameObject g in tree) g.dying = true;
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb) StopBehaviour(mb);
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null, false);
                    }
                }
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                c.dying = true;
                if (c is MonoBehaviour mb)
                {
                    StopBehaviour(mb);
                    if (mb.awoken) Call(mb, "OnDestroy", null, false);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void StopBehaviour(MonoBehaviour mb)
        {
            Disable(mb);
            foreach (Coroutine co in mb.routines.ToArray()) co.Stop();
            invokes.RemoveAll(i => i.target == mb);
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(o => o.destroyed);
            colliders.RemoveAll(o => o.destroyed);
            bodies.RemoveAll(o => o.destroyed);
            renderers.RemoveAll(o => o.destroyed);
            cameras.RemoveAll(o => o.destroyed);
            needStart.RemoveAll(o => o.destroyed);
        }

        // ---- Instantiate ----

        /// <summary>
        /// Clones the object tree with each component's serialized fields (public or [SerializeField]); references
        /// to objects inside the tree point at their clones. The clone is then woken if it is live.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map, 0);
            Transform t = clone.transform;
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation;
            }
            else
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            Activate(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed) continue;
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Assembly == typeof(Object).Assembly)) return value;
            if (depth >= 7) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            object result = Activator.CreateInstance(t, true);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        static List<FieldInfo> SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> cached)) return cached;
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (IsSerializable(f.FieldType)) fields.Add(f);
                }
            }
            fieldCache[type] = fields;
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType) return false;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        static bool IsElement(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);
        }
    }
}
