// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId = 1;
        int instanceId = nextId++;
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName ?? ""; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) && IsNull(b)) return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) EngineLoop.Schedule(Time.time + t, () => DestroyImmediate(obj));
            else EngineLoop.DestroyAtFrameEnd(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so prefab assets are
        /// destroyed like any other object, unlike Unity, which refuses to destroy an asset unless
        /// this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow();
            else obj.destroyed = true;
        }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, position, rotation, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = Instantiate(original, parent, false);
            var t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return go.CloneInto(parent, instantiateInWorldSpace);
            if (original is Component c)
            {
                var clone = c.gameObject.CloneInto(parent, instantiateInWorldSpace);
                return clone.GetComponents<Component>()[Array.IndexOf(c.gameObject.GetComponents<Component>(), c)];
            }
            var copy = (Object)original.MemberwiseClone();
            copy.RenewId();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        internal void RenewId() { instanceId = nextId++; destroyed = false; }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                else found.AddRange(go.ComponentList.Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)));
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> ComponentList = new List<Component>();
        internal bool dontDestroy;
        internal bool isSceneObject;
        internal bool isPrefabAsset;
        internal bool instancesActive;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t.Attach(this);
            ComponentList.Add(t);
            All.Add(this);
            foreach (var c in components) AddComponent(c);
        }
        internal GameObject(string name, Transform transformComponent)
        {
            this.name = name;
            transformComponent.Attach(this);
            ComponentList.Add(transformComponent);
            All.Add(this);
        }

        public Transform transform { get { return (Transform)ComponentList[0]; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool isStatic { get; set; }
        /// <summary>
        /// This stub always reports the active scene, unlike Unity, which returns the scene that
        /// actually holds this GameObject.
        /// </summary>
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = HierarchyBehaviours().Where(b => b.isActiveAndEnabled).ToList();
            active = value;
            if (value) foreach (var go in HierarchyObjects()) go.ActivateComponents();
            else foreach (var b in before) b.RunDisable();
        }

        internal IEnumerable<GameObject> HierarchyObjects()
        {
            yield return this;
            foreach (var child in transform.Children.ToArray())
                foreach (var go in child.gameObject.HierarchyObjects()) yield return go;
        }
        IEnumerable<MonoBehaviour> HierarchyBehaviours() { return HierarchyObjects().SelectMany(g => g.ComponentList.OfType<MonoBehaviour>()).ToList(); }

        internal void ActivateComponents()
        {
            if (!activeInHierarchy) return;
            foreach (var b in ComponentList.OfType<MonoBehaviour>().ToArray()) b.RunAwakeAndEnable();
        }

        /// <summary>
        /// This stub only compares strings, so an undefined tag simply gives false, unlike Unity,
        /// which reports an error for a tag that is not defined in the tag manager.
        /// </summary>
        public bool CompareTag(string otherTag) { return tag == otherTag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
            if (typeof(RectTransform) == componentType)
            {
                var old = transform;
                var rect = new RectTransform();
                rect.TakeOver(old);
                rect.Attach(this);
                ComponentList[0] = rect;
                old.destroyed = true;
                return rect;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            ComponentList.Add(c);
            if (isSceneObject) EngineLoop.Wire(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.RunAwakeAndEnable();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            var c = ComponentList.FirstOrDefault(x => type.IsInstanceOfType(x));
            // For a scene object, this stub may add a missing component on the spot when
            // EngineLoop.CanPlaceHold allows that type, so the lookup can return a fresh
            // component, unlike Unity, which returns null when no component of the type exists.
            if (c == null && isSceneObject && EngineLoop.CanPlaceHold(type)) c = AddComponent(type);
            return c;
        }
        public Component GetComponent(string type) { return ComponentList.FirstOrDefault(x => x.GetType().Name == type); }
        public bool TryGetComponent<T>(out T component) { component = (T)(object)ComponentList.FirstOrDefault(x => x is T); return component != null; }
        public T[] GetComponents<T>() { return ComponentList.OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return ComponentList.Where(type.IsInstanceOfType).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren<Component>(false).FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return HierarchyObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.ComponentList.OfType<T>()).ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.ComponentList.OfType<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            var received = false;
            if (activeInHierarchy)
                foreach (var mb in ComponentList.OfType<MonoBehaviour>().ToArray())
                    received |= mb.CallMethod(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored in this stub, which passes DontRequireReceiver at every
        /// level, so no error is logged when nothing answers, unlike Unity, which honours
        /// RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>
        /// As with SendMessageUpwards, options is ignored in this stub, so no error is logged when
        /// no script in the hierarchy answers, unlike Unity, which honours RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var go in HierarchyObjects().ToArray()) go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var first = name.TrimStart('/').Split('/')[0];
                foreach (var root in All.Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy).ToArray())
                {
                    var rest = name.TrimStart('/').Substring(first.Length).TrimStart('/');
                    var found = rest.Length == 0 ? root.transform : root.transform.Find(rest);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return All.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return All.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return All.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

        /// <summary>
        /// This stub adds only a MeshFilter and a MeshRenderer, with no mesh assigned, unlike
        /// Unity, which also assigns the primitive's built-in mesh and adds a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            return go;
        }

        internal GameObject CloneInto(Transform parent, bool worldPositionStays)
        {
            var copy = CloneHierarchy(parent);
            if (parent == null) copy.transform.localPosition = transform.position;
            copy.name = name + "(Clone)";
            foreach (var go in copy.HierarchyObjects().ToArray()) go.ActivateComponents();
            return copy;
        }

        GameObject CloneHierarchy(Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = CloneObjects(parent, map, isPrefabAsset);
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) RemapFields(c, map);
            return copy;
        }

        /// <summary>Copies the hierarchy; copies of a prefab asset are wired as the asset is (placeholders).</summary>
        GameObject CloneObjects(Transform parent, Dictionary<object, object> map, bool wired)
        {
            var t = (Transform)Activator.CreateInstance(transform.GetType(), true);
            t.CopyFrom(transform);
            var copy = new GameObject(name, t) { tag = tag, layer = layer, active = active || instancesActive, isSceneObject = wired && isSceneObject };
            map[this] = copy;
            map[transform] = t;
            if (parent != null) t.SetParent(parent, false);
            foreach (var c in ComponentList.Skip(1))
            {
                var cc = (Component)c.MemberwiseCloneComponent();
                cc.Attach(copy);
                copy.ComponentList.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.Children.ToArray()) child.gameObject.CloneObjects(t, map, wired);
            return copy;
        }

        static void RemapFields(Component c, Dictionary<object, object> map)
        {
            for (var type = c.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v == null) continue;
                    if (map.TryGetValue(v, out var mapped)) f.SetValue(c, mapped);
                    else if (v is IList list && !(v is Array arr && arr.IsReadOnly))
                    {
                        var elemType = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null;
                        if (elemType == null || !typeof(Object).IsAssignableFrom(elemType)) continue;
                        IList listCopy = f.FieldType.IsArray ? (IList)Array.CreateInstance(elemType, list.Count) : (IList)Activator.CreateInstance(f.FieldType);
                        for (var i = 0; i < list.Count; i++)
                        {
                            var item = list[i] != null && map.TryGetValue(list[i], out var m) ? m : list[i];
                            if (f.FieldType.IsArray) listCopy[i] = item; else listCopy.Add(item);
                        }
                        f.SetValue(c, listCopy);
                    }
                }
            }
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.Children.ToArray()) child.gameObject.DestroyNow();
            var wasActive = activeInHierarchy;
            foreach (var c in ComponentList.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (wasActive && mb.isActiveAndEnabled) mb.RunDisable();
                    mb.RunDestroy();
                }
                c.destroyed = true;
            }
            if (transform.parent != null) transform.parent.Children.Remove(transform);
            destroyed = true;
            All.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class Component : Object
    {
        GameObject owner;
        internal virtual void Attach(GameObject go) { owner = go; }
        internal object MemberwiseCloneComponent() { var c = (Component)MemberwiseClone(); c.RenewId(); c.OnCloned(); return c; }
        internal virtual void OnCloned() { }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner?.transform; } }
        public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return owner.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { owner.GetComponents(results); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { owner.GetComponentsInChildren(includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) { owner.GetComponentsInChildren(results); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return owner.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return owner.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.BroadcastMessage(methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, null, options); }

        internal void DestroyNow()
        {
            if (destroyed) return;
            if (this is MonoBehaviour mb)
            {
                if (mb.isActiveAndEnabled) mb.RunDisable();
                mb.RunDestroy();
            }
            destroyed = true;
            owner?.ComponentList.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) mb.RunAwakeAndEnable(); else mb.RunDisable();
                }
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;
        internal List<Coroutine> Coroutines = new List<Coroutine>();
        internal List<EngineLoop.Invocation> Invocations = new List<EngineLoop.Invocation>();

        public bool useGUILayout { get; set; } = true;

        internal override void OnCloned()
        {
            awoken = started = enabledCalled = false;
            Coroutines = new List<Coroutine>();
            Invocations = new List<EngineLoop.Invocation>();
        }

        internal bool CallMethod(string methodName, params object[] args)
        {
            for (var type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == methodName).ToArray();
                var method = methods.FirstOrDefault(m => m.GetParameters().Length == (args.Length == 1 && args[0] == null ? 0 : args.Length))
                    ?? methods.FirstOrDefault(m => m.GetParameters().Length == args.Length)
                    ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (method == null) continue;
                // As the engine calls a script's messages: a fault is logged and the caller goes on.
                object result;
                try { result = method.Invoke(this, method.GetParameters().Length == 0 ? null : args); }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                    return true;
                }
                if (result is IEnumerator routine) StartCoroutine(routine);
                return true;
            }
            return false;
        }

        internal void RunAwakeAndEnable()
        {
            if (!awoken)
            {
                awoken = true;
                EngineLoop.Register(this);
                CallMethod("Awake");
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabled && !enabledCalled)
            {
                enabledCalled = true;
                CallMethod("OnEnable");
            }
        }

        internal void RunDisable()
        {
            if (!enabledCalled) return;
            enabledCalled = false;
            Coroutines.Clear();
            CallMethod("OnDisable");
        }

        internal void RunDestroy()
        {
            Coroutines.Clear();
            Invocations.Clear();
            if (awoken) CallMethod("OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!isActiveAndEnabled && !(gameObject != null && gameObject.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var co = StartCoroutine(routine);
            if (co != null) co.methodName = methodName;
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Coroutines.Where(c => c.Root == routine).ToArray()) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in Coroutines.Where(c => c.methodName == methodName).ToArray()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in Coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invocations.Add(new EngineLoop.Invocation { MethodName = methodName, DueTime = Time.time + time, RepeatRate = repeatRate });
        }
        public void CancelInvoke() { Invocations.Clear(); }
        public void CancelInvoke(string methodName) { Invocations.RemoveAll(i => i.MethodName == methodName); }
        public bool IsInvoking() { return Invocations.Count > 0; }
        public bool IsInvoking(string methodName) { return Invocations.Any(i => i.MethodName == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // This stub names the instance after its type, unlike Unity, where a new
            // ScriptableObject starts with an empty name.
            so.name = type.Name;
            var awake = type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            awake?.Invoke(so, null);
            var enable = type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            enable?.Invoke(so, null);
            return so;
        }
    }
}
