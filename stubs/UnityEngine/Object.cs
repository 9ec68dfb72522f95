// Stand-in for the game engine (UnityEngine), written from the calls that src/, example/ and tests/
// make; it is not the engine's code. Objects, components, the transform tree and the life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of everything the scene holds.</summary>
    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>Copies the GameObject tree of original with its components and field values and puts the
        /// copy under parent. References into the copied tree point at the copies; event listeners start empty.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(source, null, copies);
            copy.name = source.name + "(Clone)";
            foreach (var pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, copies);
            copy.activeSelf = false;
            copy.transform.SetParent(parent);
            copy.SetActive(source.activeSelf);
            return (T)copies[original];
        }

        private static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name);
            copy.activeSelf = source.activeSelf;
            copy.transform.parentTransform = parent;
            Host.roots.Remove(copy);
            parent?.children.Add(copy.transform);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.anchoredPosition = source.transform.anchoredPosition;
            copy.transform.sizeDelta = source.transform.sizeDelta;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            foreach (Transform child in source.transform.children)
                CopyObjects(child.gameObject, copy.transform, copies);
            return copy;
        }

        private static void CopyFields(Object source, Object copy, Dictionary<Object, Object> copies)
        {
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(source);
                    if (value is Events.UnityEventBase || value is Delegate)
                        continue; // the copy keeps its own, empty event
                    field.SetValue(copy, CopyValue(value, copies));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case Object reference:
                    return copies.TryGetValue(reference, out Object copied) ? copied : reference;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(CopyValue(item, copies));
                    return listCopy;
                default:
                    return value;
            }
        }

        /// <summary>Destroys the object at the end of the frame: OnDestroy runs and it leaves its parent.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Host.destroyQueue.Add(obj);
        }

        /// <summary>Keeps a root object and its children out of scene loads; other objects only get a warning.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
            if (gameObject.transform.parent == null) gameObject.kept = true;
            else Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>The components of type T on the active objects of the loaded scene and the kept ones.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.ActiveObjects().SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    /// <summary>An object of the scene; every object here is UI, so its transform is a RectTransform.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = (RectTransform)Attach(new RectTransform());
            Host.roots.Add(this);
        }

        public RectTransform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy) Host.AwakeTree(this);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) Host.behaviours.Add(behaviour);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach((Component)Activator.CreateInstance(typeof(T)));
            if (activeInHierarchy && component is MonoBehaviour behaviour) Host.Awake(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>The first T on this object or an active child, depth first.</summary>
        public T GetComponentInChildren<T>() => Host.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();

        /// <summary>The first active object with this name.</summary>
        public static GameObject Find(string name) => Host.ActiveObjects().FirstOrDefault(g => g.name == name);
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    /// <summary>Place in the tree; enumerating it gives its children.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentTransform;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Quaternion localRotation { get; set; } = Quaternion.Euler(0f, 0f, 0f);

        public void SetParent(Transform newParent)
        {
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Host.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Host.roots.Add(gameObject);
            if (!wasActive && gameObject.activeInHierarchy) Host.AwakeTree(gameObject);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// <summary>Transform of a UI object.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }

    /// <summary>A component that can be enabled.</summary>
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>A script: the host calls its Awake, Start, Update and OnDestroy and runs its coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopAllCoroutines()
        {
            foreach (Coroutine routine in coroutines.ToArray()) routine.Stop();
        }
    }

    /// <summary>What a coroutine may yield besides null.</summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>An operation that a coroutine can wait for until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingFor;
        internal long yieldedFrame;
        internal double resumeAt;
        internal bool done;

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }
}
