// Stand-in for the Unity player loop: Start before the first Update, FixedUpdate and 2D physics in fixed
// steps of scaled time, OnMouseOver, Update, coroutines, LateUpdate, then the frame's Destroy calls.
// The host steps frames with Step; tests unload the scene with Unload.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static int frameCount;
        static float fixedTimeLeft;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(Component c)
        {
            components.Add(c);
        }

        internal static void Send(Component c, string message)
        {
            MethodInfo m;
            if (!methods.TryGetValue((c.GetType(), message), out m))
            {
                m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[(c.GetType(), message)] = m;
            }
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Step(float unscaledDeltaTime)
        {
            frameCount++;
            Time.unscaledDeltaTime = unscaledDeltaTime;
            Time.unscaledTime += unscaledDeltaTime;

            bool started;
            do
            {
                started = false;
                foreach (Component c in components.ToArray())
                {
                    if (c is Behaviour b && b.awoken && !b.started && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        started = true;
                        Send(b, "Start");
                    }
                }
            }
            while (started);

            // Nothing like Unity's Time.maximumDeltaTime caps the catch-up, so one long step runs
            // every fixed step it covers.
            fixedTimeLeft += unscaledDeltaTime * Time.timeScale;
            while (fixedTimeLeft >= Time.fixedDeltaTime)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                // Time.time is not advanced per fixed step, so FixedUpdate sees the previous
                // frame's time, where Unity returns the fixed-step time there.
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                foreach (Component c in components.ToArray())
                {
                    // Each body moves on its own; no collisions or contacts are resolved, unlike
                    // Unity's 2D physics.
                    if (c is Rigidbody2D body && body.gameObject.activeInHierarchy)
                    {
                        body.Simulate(Time.fixedDeltaTime);
                    }
                }
            }

            Time.deltaTime = unscaledDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            SendMouseEvents();
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (coroutines.Contains(c) && c.Ready)
                {
                    c.Resume();
                }
            }
            Broadcast("LateUpdate");
            DestroyPending();
            Input.EndFrame();
        }

        static void Broadcast(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour b && b.started && b.isActiveAndEnabled)
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>
        /// Only CircleCollider2D is hit-tested, by flat distance from the pointer's world point,
        /// and only OnMouseOver is sent; Unity raycasts against all its colliders and also sends
        /// OnMouseEnter, OnMouseExit, OnMouseDown and the other mouse messages.
        /// </summary>
        static void SendMouseEvents()
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            Vector3 pointer = camera.ScreenToWorldPoint(Input.mousePosition);
            CircleCollider2D hit = null;
            float nearest = float.MaxValue;
            foreach (Component c in components)
            {
                if (c is CircleCollider2D collider && collider.isActiveAndEnabled)
                {
                    Vector3 d = collider.transform.position - pointer;
                    float distance = new Vector2(d.x, d.y).magnitude;
                    if (distance <= collider.radius && distance < nearest)
                    {
                        nearest = distance;
                        hit = collider;
                    }
                }
            }
            if (hit != null)
            {
                foreach (Component c in hit.gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour b && b.isActiveAndEnabled)
                    {
                        Send(b, "OnMouseOver");
                    }
                }
            }
        }

        static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                Object[] pending = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in pending)
                {
                    DestroyNow(o);
                }
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    go.Deactivate();
                }
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyNow(c);
                }
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            Component component = (Component)o;
            if (component is Behaviour behaviour)
            {
                behaviour.Disable();
                coroutines.RemoveAll(r => r.owner == behaviour);
                if (behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }
            component.destroyed = true;
            component.gameObject.components.Remove(component);
            components.Remove(component);
        }

        internal static void Unload()
        {
            toDestroy.AddRange(objects.FindAll(o => o.transform.parent == null));
            DestroyPending();
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            Time.timeScale = 1f;
            Time.time = 0f;
            fixedTimeLeft = 0f;
            Input.Release();
            Input.EndFrame();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        int frame;
        float resumeTime;
        Coroutine waitFor;

        internal bool Ready
        {
            get { return frame < EngineLoop.frameCount && Time.time >= resumeTime && (waitFor == null || !EngineLoop.coroutines.Contains(waitFor)); }
        }

        internal void Resume()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                EngineLoop.coroutines.Remove(this);
                return;
            }
            frame = EngineLoop.frameCount;
            resumeTime = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            waitFor = routine.Current as Coroutine;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
    }
}
