// Stand-in for the game engine (UnityEngine): the object tree, components, behaviours with their
// messages, coroutines and Invoke, and the frame loop. Written from what the scripts call; the host
// drives it through Engine. There is one world per process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }

    /// <summary>The host's handle on the world: frames, the log, posted answers and a reset.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static List<Object> destroyQueue = new List<Object>();
        static List<Action> posted = new List<Action>();
        public static int frame;
        /// <summary>Every line logged since the last reset.</summary>
        public static List<string> Log = new List<string>();
        /// <summary>Where log lines go as they come (the host prints them).</summary>
        public static Action<string> Output;

        public static IEnumerable<GameObject> Roots => objects.Where(o => o.transform.parent == null).ToList();

        /// <summary>Runs an action on the next frame, as a Java-side answer or an SDK event arrives.</summary>
        public static void Post(Action action) { posted.Add(action); }

        /// <summary>A Java-side answer: SendMessage to the named object on the next frame.</summary>
        public static void UnitySendMessage(string objectName, string method, string text)
        {
            Post(() =>
            {
                GameObject go = GameObject.Find(objectName);
                if (go == null) Debug.LogError("UnitySendMessage: no object " + objectName);
                else go.SendMessage(method, text);
            });
        }

        public static void Reset()
        {
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); posted.Clear();
            Log.Clear();
            frame = 0;
            Time.time = 0;
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.cache.Clear();
            AndroidJavaClass.Reset();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Frame()
        {
            frame++;
            Time.time += Time.deltaTime;
            Input.NextFrame();
            List<Action> due = posted;
            posted = new List<Action>();
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (Action action in due) Guard(action);
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                // Only Update is sent each frame; this stub never sends LateUpdate or FixedUpdate,
                // which Unity also calls.
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            }
            RunCoroutines(false);
            foreach (var inv in invokes.ToList())
            {
                if (inv.at > Time.time + 1e-6) continue;
                invokes.Remove(inv);
                if (inv.owner) Call(inv.owner, inv.method);
            }
            foreach (UI.VerticalLayoutGroup layout in behaviours.OfType<UI.VerticalLayoutGroup>().Where(l => l.isActiveAndEnabled).ToList())
                layout.Arrange();
            RunCoroutines(true);
            List<Object> dying = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (Object o in dying) DestroyNow(o);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (c.endOfFrame != endOfFrame || c.lastFrame == frame && !endOfFrame || c.resumeAt > Time.time + 1e-6) continue;
                Guard(c.Step);
                if (c.done) coroutines.Remove(c);
            }
        }

        /// <summary>An exception in one callback is logged and the frame goes on.</summary>
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogError("Exception: " + e);
            }
        }

        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo MethodNamed(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message method by name if the behaviour has one; false when it has none.</summary>
        internal static bool Call(MonoBehaviour b, string name, object value = null, bool hasValue = false)
        {
            MethodInfo m = MethodNamed(b.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Select((p, i) => i == 0 && hasValue ? value : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
            Guard(() => m.Invoke(b, args));
            return true;
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                go.transform.SetParent(null, false);
                foreach (GameObject g in go.Subtree().ToList())
                {
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Remove(b, g.activeInHierarchy);
                    objects.Remove(g);
                    g.destroyed = true;
                }
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b) Remove(b, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        static void Remove(MonoBehaviour b, bool active)
        {
            if (active && b.awoken) Call(b, "OnDisable");
            if (b.awoken) Call(b, "OnDestroy");
            behaviours.Remove(b);
            b.destroyed = true;
        }

        /// <summary>Sends a message to every active behaviour, as the engine sends OnApplicationFocus.</summary>
        public static void Broadcast(string name, object value)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.awoken && b.isActiveAndEnabled) Call(b, name, value, true);
        }

        /// <summary>Copies a tree; fields pointing inside it point at the copies.</summary>
        internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component from)) continue;
                for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Private fields of script classes are never copied, unlike Unity, which
                        // copies those marked SerializeField; public fields are copied whatever
                        // their type.
                        bool serialized = t.Assembly == typeof(Engine).Assembly || f.IsPublic;
                        if (f.IsDefined(typeof(NonSerializedAttribute)) || !serialized) continue;
                        f.SetValue(pair.Value, MapValue(f.GetValue(from), map));
                    }
                }
            }
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            foreach (GameObject g in copy.Subtree()) g.AwakeAll();
            return original is Component ? (Object)map[original] : copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.transform.parentT = parent;
            parent?.children.Add(copy.transform);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component cc = c is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(c.GetType()));
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static object MapValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (value is Array array)
            {
                Array a = (Array)array.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(MapValue(a.GetValue(i), map), i);
                return a;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) l.Add(MapValue(item, map));
                return l;
            }
            return value;
        }
    }

    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        internal virtual bool IsDead => destroyed;
        public virtual string name { get => objectName; set => objectName = value; }
        public override string ToString() => name;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDead, bNull = b is null || b.IsDead;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.IsDead;
        public override bool Equals(object o) => o is Object u ? this == u : o is null && IsDead;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
        /// <summary>There is one scene; nothing is unloaded.</summary>
        public static void DontDestroyOnLoad(Object target) { }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject here gets a RectTransform, unlike Unity, which gives a plain
            // Transform unless a UI component needs a RectTransform.
            transform = (Transform)Attach(new RectTransform());
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) Engine.behaviours.Add(b);
            return c;
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject g in child.gameObject.Subtree()) yield return g;
        }

        internal void AwakeAll()
        {
            // Only Awake is called; this stub never sends OnEnable, which Unity sends after Awake
            // and again each time an object becomes active.
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken) continue;
                b.awoken = true;
                Engine.Call(b, "Awake");
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type t in req.types)
                    if (GetComponent(t) == null) AddComponent(t);
            Component c = Attach((Component)Activator.CreateInstance(type));
            AwakeAll();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T mine = GetComponent<T>();
            if (mine != null) return mine;
            foreach (Transform child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            List<GameObject> wasActive = Subtree().Where(g => g.activeInHierarchy).ToList();
            activeSelfFlag = value;
            foreach (GameObject g in Subtree())
            {
                if (g.activeInHierarchy) g.AwakeAll();
                else if (wasActive.Contains(g))
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList()) Engine.Call(b, "OnDisable");
            }
        }

        /// <summary>
        /// Matches the whole name only, unlike Unity, where a name containing / is read as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>Calls the method on every behaviour of this object that has it.</summary>
        public void SendMessage(string methodName, object value = null) => Send(methodName, value, false);

        /// <summary>Calls the method here, and with upwards on every ancestor; logs when nothing had it.</summary>
        internal void Send(string methodName, object value, bool upwards)
        {
            bool received = false;
            for (GameObject g = this; g != null; g = upwards ? g.transform.parent?.gameObject : null)
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                    received |= Engine.Call(b, methodName, value, value != null);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool IsDead => destroyed || gameObject is null || gameObject.destroyed;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public void SendMessageUpwards(string methodName, object value = null) => gameObject.Send(methodName, value, true);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && !IsDead && gameObject.activeInHierarchy;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, endOfFrame;
        internal double resumeAt;
        internal int lastFrame;

        internal void Step()
        {
            lastFrame = Engine.frame;
            if (done || !routine.MoveNext()) { done = true; return; }
            object current = routine.Current;
            endOfFrame = current is WaitForEndOfFrame;
            // Any other yielded value, including a Coroutine, resumes on the next frame, unlike
            // Unity, which waits for a yielded Coroutine to finish.
            resumeAt = current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Transform parent { get => parentT; set => SetParent(value); }

        /// <summary>Keeps the world position, rotation and scale unless told otherwise, as the engine does.</summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == parentT) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScl = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetAsFirstSibling() => Move(0);
        public void SetAsLastSibling() => Move(-1);

        void Move(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(index < 0 ? parentT.children.Count : index, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// <summary>
        /// rect always centres on the transform and anchoredPosition is plain localPosition, unlike
        /// Unity, where both follow the pivot and anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
