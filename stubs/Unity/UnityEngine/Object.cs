// Stand-in for Unity's UnityEngine.Object, Component, Behaviour and MonoBehaviour: identity, the
// "destroyed equals null" comparison, Destroy and Instantiate (of GameObjects), coroutines of a
// behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 0;
        int instanceId = ++nextId;
        string objName;
        internal bool destroyedSelf;

        public virtual string name
        {
            get { return objName; }
            set { objName = value; }
        }

        internal virtual bool IsDestroyed
        {
            get { return destroyedSelf; }
        }

        internal void NewId()
        {
            instanceId = ++nextId;
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public static void Destroy(Object obj)
        {
            if (obj is null || obj.IsDestroyed)
            {
                return;
            }
            // Unity delays destruction until after the current frame's update loop; here it
            // happens at once, so the object equals null right after this call.
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.DestroyAll();
                return;
            }
            Component comp = obj as Component;
            if (comp != null && !(comp is Transform))
            {
                comp.gameObject.RemoveComponent(comp);
                return;
            }
            // A Transform reaches this line and is only flagged destroyed, while Unity refuses to
            // destroy a Transform and logs an error.
            obj.destroyedSelf = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Copies the object's whole hierarchy (names, activity, local placement and components)
        /// into the scene under parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a GameObject can be copied here: a component fails the cast, unlike in Unity.
            // The clone also keeps its name, without Unity's "(Clone)" suffix.
            GameObject clone = ((GameObject)(Object)original).CloneTree(parent);
            clone.WakeTree();
            return (T)(Object)clone;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed;
            bool bNull = b is null || b.IsDestroyed;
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
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        internal override bool IsDestroyed
        {
            get { return destroyedSelf || owner.IsDestroyed; }
        }

        public T GetComponent<T>() where T : Component
        {
            return owner.GetComponent<T>();
        }

        internal Component CloneFor(GameObject go)
        {
            // The copy is shallow, so references to objects inside the copied hierarchy still
            // point at the originals, which Unity would remap to the copies.
            Component copy = (Component)MemberwiseClone();
            copy.owner = go;
            copy.NewId();
            return copy;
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
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && owner.activeInHierarchy)
                {
                    mb.Call(value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    /// <summary>
    /// Unity's script base. Awake, OnEnable, Start, Update, OnDisable and OnDestroy are found by
    /// name, with any visibility, and called by the engine as Unity does.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        static Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal object Call(string message)
        {
            Dictionary<string, MethodInfo> map;
            Type type = GetType();
            if (!messages.TryGetValue(type, out map))
            {
                map = new Dictionary<string, MethodInfo>();
                messages[type] = map;
            }
            MethodInfo method;
            if (!map.TryGetValue(message, out method))
            {
                method = GameObject.FindMethod(type, message, 0);
                map[message] = method;
            }
            return method == null ? null : method.Invoke(this, null);
        }

        /// <summary>
        /// Runs the routine up to its first yield now; the engine's frames go on with it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal void EndCoroutines()
        {
            foreach (Coroutine co in coroutines)
            {
                co.done = true;
            }
            coroutines.Clear();
        }


    }
}
