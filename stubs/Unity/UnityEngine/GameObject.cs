// Stand-in for Unity's UnityEngine.GameObject: components, activity with parents, SendMessage.
// A missing component asked for by GetComponent is added, so blank placeholder objects (see
// Resources) always answer with the widget or script the code expects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        List<Component> components = new List<Component>();
        Transform tran;
        bool active = true;
        // Set on the root of an asset loaded by Resources: its behaviours never run.
        internal bool isAsset;

        public GameObject(string name)
        {
            this.name = name;
            tran = new Transform();
            tran.owner = this;
            components.Add(tran);
        }

        public Transform transform
        {
            get { return tran; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || IsDestroyed)
                {
                    return false;
                }
                Transform p = tran.parent;
                return p is null ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            active = value;
            ActivityChanged(before);
        }

        /// <summary>
        /// Wakes behaviours that became active, or ends the coroutines of those that became
        /// inactive and tells enabled ones they were disabled.
        /// </summary>
        internal void ActivityChanged(bool before)
        {
            bool after = activeInHierarchy;
            if (!before && after)
            {
                WakeTree();
            }
            else if (before && !after)
            {
                DisableTree();
            }
        }

        internal void WakeTree()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null)
                {
                    continue;
                }
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Player.Invoke(mb, "Awake");
                }
                if (mb.enabled && activeInHierarchy && !mb.IsDestroyed)
                {
                    Player.Invoke(mb, "OnEnable");
                }
            }
            for (int i = 0; i < tran.childCount; i++)
            {
                tran.GetChild(i).gameObject.WakeTree();
            }
        }

        void DisableTree()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null)
                {
                    continue;
                }
                // As in Unity, deactivating an object ends its behaviours' coroutines for good.
                mb.EndCoroutines();
                if (mb.awoken && mb.enabled)
                {
                    Player.Invoke(mb, "OnDisable");
                }
            }
            for (int i = 0; i < tran.childCount; i++)
            {
                GameObject child = tran.GetChild(i).gameObject;
                if (child.activeSelf)
                {
                    child.DisableTree();
                }
            }
        }

        /// <summary>
        /// The first component of type T; where there is none, T is added.
        /// </summary>
        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T && !c.IsDestroyed)
                {
                    return (T)c;
                }
            }
            if (typeof(T).IsAbstract)
            {
                return null;
            }
            // Unity's GetComponent gives null when no component matches; here a missing concrete T
            // is added and woken, and only an abstract T gives null.
            return AddComponent<T>();
        }

        public T AddComponent<T>() where T : Component
        {
            T comp = (T)Activator.CreateInstance(typeof(T), true);
            comp.owner = this;
            components.Add(comp);
            MonoBehaviour mb = comp as MonoBehaviour;
            if (mb != null)
            {
                Player.Register(mb);
                if (activeInHierarchy)
                {
                    mb.awoken = true;
                    Player.Invoke(mb, "Awake");
                    if (mb.enabled && !mb.IsDestroyed)
                    {
                        Player.Invoke(mb, "OnEnable");
                    }
                }
            }
            return comp;
        }

        /// <summary>
        /// Calls the method of that name (any visibility) on every component of an active object,
        /// passing value where the method takes one argument.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c.IsDestroyed)
                {
                    continue;
                }
                MethodInfo method = FindMethod(c.GetType(), methodName, 1) ?? FindMethod(c.GetType(), methodName, 0);
                // A component without the method is skipped in silence, while Unity's SendMessage,
                // with its default options, logs an error when no component on the object receives
                // the message.
                if (method == null)
                {
                    continue;
                }
                object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
                try
                {
                    method.Invoke(c, args);
                }
                catch (TargetInvocationException ex)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        internal void RemoveComponent(Component comp)
        {
            MonoBehaviour mb = comp as MonoBehaviour;
            if (mb != null)
            {
                mb.EndCoroutines();
                // Unity calls OnDisable before OnDestroy when an enabled behaviour on an active
                // object is destroyed; this stub calls only OnDestroy.
                if (mb.awoken)
                {
                    Player.Invoke(mb, "OnDestroy");
                }
            }
            comp.destroyedSelf = true;
            components.Remove(comp);
        }

        internal void DestroyAll()
        {
            for (int i = tran.childCount - 1; i >= 0; i--)
            {
                tran.GetChild(i).gameObject.DestroyAll();
            }
            foreach (Component c in components.ToArray())
            {
                if (!(c is Transform))
                {
                    RemoveComponent(c);
                }
            }
            tran.Detach();
            destroyedSelf = true;
        }

        /// <summary>
        /// A scene copy of this object and its children, not yet woken.
        /// </summary>
        internal GameObject CloneTree(Transform parent)
        {
            GameObject clone = new GameObject(name);
            clone.active = active;
            if (parent != null)
            {
                clone.tran.SetParent(parent, false);
            }
            clone.tran.localPosition = tran.localPosition;
            clone.tran.localRotation = tran.localRotation;
            clone.tran.localScale = tran.localScale;
            foreach (Component c in components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = c.CloneFor(clone);
                clone.components.Add(copy);
                MonoBehaviour mb = copy as MonoBehaviour;
                if (mb != null)
                {
                    mb.awoken = false;
                    mb.started = false;
                    mb.coroutines = new List<Coroutine>();
                    Player.Register(mb);
                }
            }
            for (int i = 0; i < tran.childCount; i++)
            {
                tran.GetChild(i).gameObject.CloneTree(clone.tran);
            }
            return clone;
        }
    }
}
