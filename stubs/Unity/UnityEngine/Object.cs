// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject and the serialization attributes. Lifecycle messages are found by name, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public int GetInstanceID() => base.GetHashCode();

        public static Object Instantiate(Object original) => Engine.Clone(original, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Instantiate(original, position, rotation, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var clone = Engine.Clone(original, parent, position, rotation);
            return clone;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Engine.Clone(original, parent, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.owner = Engine.DontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>()
                .Concat(Engine.Objects.Where(g => g.activeInHierarchy).OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal Scene owner;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.BuildingAssets;
            owner = SceneManager.GetActiveScene();
            if (!isAsset) Engine.Objects.Add(this);
            Engine.AddComponent(this, typeof(Transform));
            foreach (var t in components) AddComponent(t);
        }

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => owner;
        public bool CompareTag(string t) => tag == t;

        internal void SetActiveSilently(bool value) => active = value;
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type).FirstOrDefault();
        public Component[] GetComponentsInChildren(Type type) =>
            transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.Where(type.IsInstanceOfType)).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                var root = Find(parts[0]);
                return root == null ? null : root.transform.Find(string.Join("/", parts.Skip(1)))?.gameObject;
            }
            return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public new string name { get => go.name; set => go.name = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
        public Component[] GetComponentsInChildren(Type type) => go.GetComponentsInChildren(type);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (go != null && go.activeInHierarchy && !go.isAsset && awoken)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Engine.FindMessage(GetType(), methodName).Invoke(this, null));
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.root == routine)) c.stopped = true;
        }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.stopped = true; }

        public void Invoke(string methodName, float time) => StartCoroutine(Engine.Invoker(this, methodName, time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            StartCoroutine(Engine.Invoker(this, methodName, time, repeatRate));
        public void CancelInvoke() { foreach (var c in coroutines.Where(c => c.invoke != null)) c.stopped = true; }
        public void CancelInvoke(string methodName) { foreach (var c in coroutines.Where(c => c.invoke == methodName)) c.stopped = true; }
        public bool IsInvoking(string methodName) => coroutines.Any(c => c.invoke == methodName && !c.stopped);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type);
            o.name = type.Name;
            return o;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines = 3, int maxLines = 3) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}
