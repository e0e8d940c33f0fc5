// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): lifecycle messages, activation, Destroy at the end of the frame, Instantiate and lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        [NonSerialized] internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            EngineLoop.toDestroy.Add(obj);
        }

        /// <summary>
        /// Unlike Unity, which copies only serialized fields and gives copied lists and arrays
        /// their own storage, the copy here takes every field not marked NonSerialized, private
        /// ones included, and a list or array field ends up as the same instance the original
        /// holds; only references to objects inside the cloned hierarchy are redirected to their
        /// copies.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            copy.ActivateIfActive();
            return (T)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                EngineLoop.Register(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    object value = f.GetValue(from);
                    if (value != null && map.TryGetValue(value, out object mapped))
                    {
                        value = mapped;
                    }
                    f.SetValue(to, value);
                }
            }
        }

        public override string ToString()
        {
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;

        public Transform transform { get; private set; }

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            EngineLoop.objects.Add(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
            internal set { activeSelfValue = value; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!wasActive && activeInHierarchy)
            {
                Activate();
            }
            else if (wasActive && !activeInHierarchy)
            {
                Deactivate();
            }
        }

        internal void ActivateIfActive()
        {
            if (activeInHierarchy)
            {
                Activate();
            }
        }

        void Activate()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed)
                {
                    b.Wake();
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelfValue)
                {
                    child.gameObject.Activate();
                }
            }
        }

        internal void Deactivate()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour b)
                {
                    b.Disable();
                    EngineLoop.coroutines.RemoveAll(r => r.owner == b);
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelfValue)
                {
                    child.gameObject.Deactivate();
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in require.types)
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            EngineLoop.Register(c);
            if (c is Behaviour b && activeInHierarchy)
            {
                b.Wake();
            }
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Components on inactive children are returned here too, unlike Unity's default, which
        /// returns a component only if it is on an active GameObject.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Inactive parents are searched as well, while Unity's default skips components on
        /// inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Only whole names match here: a path with slashes, which Unity resolves through the
        /// hierarchy, is compared as a plain name.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineLoop.objects.Find(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>
        /// A message that no component can receive is dropped silently, whereas Unity's default
        /// logs an error; inactive objects also receive it here, which Unity does not do.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null && c is Behaviour)
                {
                    m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            gameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, started, onEnableCalled;
        bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                enabledValue = value;
                if (!value)
                {
                    Disable();
                }
                else if (gameObject.activeInHierarchy)
                {
                    Wake();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && !destroyed && gameObject.activeInHierarchy; }
        }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                EngineLoop.Send(this, "Awake");
            }
            if (enabledValue && !onEnableCalled && !destroyed && gameObject.activeInHierarchy)
            {
                onEnableCalled = true;
                EngineLoop.Send(this, "OnEnable");
            }
        }

        internal void Disable()
        {
            if (onEnableCalled)
            {
                onEnableCalled = false;
                EngineLoop.Send(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Nothing here checks for an inactive object, so the routine runs its first step and is
        /// queued; Unity refuses to start a coroutine there and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            EngineLoop.coroutines.Add(c);
            c.Resume();
            return c;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type type, Type type2 = null, Type type3 = null)
        {
            types = new[] { type, type2, type3 };
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
