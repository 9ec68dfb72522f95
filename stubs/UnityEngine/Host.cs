// Stand-in for the game engine, written from the calls that src/, example/ and tests/ make; it is not
// the engine's code. Host is the stand-in's own driver, not an engine API: it steps frames on simulated
// time, runs the life cycle and coroutines, and delivers key presses and pointer events as the engine's
// input does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Length of one frame in seconds.</summary>
        public const double FrameStep = 1.0 / 60.0;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<UnityWebRequest> requestsInFlight = new List<UnityWebRequest>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static GameObject pressedObject;
        internal static long frame;
        internal static double now;

        /// <summary>Runs one frame: Start, Update, coroutines, web requests, then end-of-frame destruction.</summary>
        public static void Step()
        {
            frame++;
            now = frame * FrameStep;
            // Each key reads as pressed for one Step only and is cleared before the frame ends, so
            // it reads false between Steps, unlike Unity, where wasPressedThisFrame stays true
            // until the next input update.
            foreach (KeyControl key in Keyboard.current.keys) { key.wasPressedThisFrame = key.pressedNextFrame; key.pressedNextFrame = false; }

            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.awoken && !behaviour.started && IsRunning(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
                if (behaviour.started && IsRunning(behaviour)) Send(behaviour, "Update");

            // Coroutines advance here even when their owner's GameObject is inactive, unlike
            // Unity, which stops a script's coroutines when its GameObject is deactivated.
            foreach (Coroutine routine in coroutines.ToArray())
                if (!routine.done && routine.yieldedFrame < frame && IsReady(routine)) Advance(routine);

            foreach (KeyControl key in Keyboard.current.keys) key.wasPressedThisFrame = false;
            // A frame does not end while a web request is in flight, so its answer reaches the coroutine next frame.
            foreach (UnityWebRequest request in requestsInFlight.ToArray()) request.Complete();
            requestsInFlight.Clear();
            DestroyQueued();
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(double seconds)
        {
            for (long frames = (long)Math.Round(seconds / FrameStep); frames > 0; frames--) Step();
        }

        /// <summary>Presses the key during the next frame.</summary>
        public static void Press(KeyControl key) => key.pressedNextFrame = true;

        /// <summary>Pointer down on the object, when a raycast would hit it.</summary>
        public static void PointerDown(GameObject target)
        {
            pressedObject = null;
            if (!IsHit(target)) return;
            pressedObject = target;
            SendPointerEvent(target, EventTriggerType.PointerDown);
        }

        /// <summary>Pointer up on the object; a click follows when it went down on the same object.</summary>
        public static void PointerUp(GameObject target)
        {
            bool click = pressedObject == target;
            pressedObject = null;
            if (!IsHit(target)) return;
            SendPointerEvent(target, EventTriggerType.PointerUp);
            if (!click) return;
            SendPointerEvent(target, EventTriggerType.PointerClick);
            Button button = target.GetComponent<Button>();
            if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
        }

        /// <summary>A tap: pointer down, pointer up, click.</summary>
        public static void Click(GameObject target)
        {
            PointerDown(target);
            PointerUp(target);
        }

        /// <summary>
        /// Only the target's own Graphics count, even disabled ones, and nothing in front blocks
        /// them, whereas Unity's raycaster hits only enabled graphics and sorts hits by depth.
        /// </summary>
        private static bool IsHit(GameObject target) =>
            target != null && target.activeInHierarchy && target.components.OfType<Graphic>().Any(g => g.raycastTarget);

        private static void SendPointerEvent(GameObject target, EventTriggerType type)
        {
            var data = new PointerEventData(EventSystem.current);
            // Events reach only EventTriggers on the target itself, whereas Unity passes an event
            // up the parents to the first object that handles it.
            foreach (EventTrigger trigger in target.components.OfType<EventTrigger>().ToArray())
                foreach (EventTrigger.Entry entry in trigger.triggers.Where(e => e.eventID == type).ToArray())
                    entry.callback.Invoke(data);
        }

        internal static IEnumerable<GameObject> Tree(GameObject top) =>
            new[] { top }.Concat(top.transform.children.SelectMany(c => Tree(c.gameObject)));

        internal static IEnumerable<GameObject> ActiveObjects() =>
            roots.ToArray().SelectMany(Tree).Where(g => g.activeInHierarchy);

        private static bool IsRunning(MonoBehaviour behaviour) =>
            !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        /// <summary>Awake for every script of the tree that is now active and has not had it, in hierarchy order.</summary>
        internal static void AwakeTree(GameObject top)
        {
            foreach (GameObject gameObject in Tree(top).ToArray())
                if (gameObject.activeInHierarchy)
                    foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray()) Awake(behaviour);
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (behaviour.awoken) return;
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(behaviour, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            owner.coroutines.Add(coroutine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static bool IsReady(Coroutine routine)
        {
            switch (routine.waitingFor)
            {
                case WaitForSeconds _: return now >= routine.resumeAt - 1e-9;
                case Coroutine other: return other.done;
                case AsyncOperation operation: return operation.isDone;
                default: return true;
            }
        }

        private static void Advance(Coroutine routine)
        {
            bool more;
            try { more = routine.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more || routine.done)
            {
                routine.Stop();
                coroutines.Remove(routine);
                return;
            }
            routine.waitingFor = routine.routine.Current;
            routine.yieldedFrame = frame;
            if (routine.waitingFor is WaitForSeconds wait) routine.resumeAt = now + wait.seconds;
        }

        private static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                Object target = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (target.destroyed) continue;
                if (target is GameObject gameObject)
                {
                    foreach (GameObject part in Tree(gameObject).ToArray())
                        foreach (Component component in part.components.ToArray()) DestroyComponent(component);
                    foreach (GameObject part in Tree(gameObject)) part.destroyed = true;
                    if (gameObject.transform.parent != null) gameObject.transform.parent.children.Remove(gameObject.transform);
                    roots.Remove(gameObject);
                }
                else
                {
                    DestroyComponent((Component)target);
                    ((Component)target).gameObject.components.Remove((Component)target);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (behaviour.awoken) Send(behaviour, "OnDestroy");
                behaviour.StopAllCoroutines();
                behaviours.Remove(behaviour);
            }
            component.destroyed = true;
        }
    }

    /// <summary>Simulated time: it advances by Host.FrameStep each frame.</summary>
    public static class Time
    {
        /// <summary>
        /// It moves by a fixed FrameStep per Step and never follows real time, unlike Unity, where
        /// Time.time follows elapsed time.
        /// </summary>
        public static float time => (float)Host.now;
    }
}
