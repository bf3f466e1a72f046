// Stand-in for Unity's GameObject: components, active state through the hierarchy, messages by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_ActiveInHierarchy;
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsAsset;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Init(name, rect);
            m_ActiveInHierarchy = true;
            if (components != null)
            {
                foreach (Type t in components)
                {
                    AddComponent(t);
                }
            }
        }

        private GameObject(string name, bool rect)
        {
            Init(name, rect);
        }

        private void Init(string name, bool rect)
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Runtime.Register(this);
        }

        // A new object that is not yet active in the hierarchy (used while cloning).
        internal static GameObject CreateDormant(string name, bool rect, bool activeSelf)
        {
            GameObject go = new GameObject(name, rect);
            go.m_ActiveSelf = activeSelf;
            return go;
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is kept in this stub, unlike Unity, which throws when the tag is not
            // defined in the project.
            set { m_Tag = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_ActiveInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Runtime.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return m_Transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Serializer.FillEmpty(mb);
                Runtime.RegisterBehaviour(mb);
                if (m_ActiveInHierarchy)
                {
                    Runtime.Activate(mb);
                }
            }
            return c;
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = m_Transform;
            replacement.m_GameObject = this;
            replacement.CopyLocalFrom(old);
            replacement.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int index = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[index] = replacement;
            }
            replacement.m_Children.AddRange(old.m_Children);
            foreach (Transform child in replacement.m_Children)
            {
                child.m_Parent = replacement;
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            m_Components[m_Components.IndexOf(old)] = replacement;
            m_Transform = replacement;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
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

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            Collect(typeof(T), includeInactive, found, true);
            return found.Count > 0 ? (T)(object)found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            Collect(typeof(T), includeInactive, found, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (T)(object)found[i];
            }
            return result;
        }

        // Depth first: this object's components, then each child's in order.
        private void Collect(Type type, bool includeInactive, List<Component> found, bool firstOnly)
        {
            if (!includeInactive && !m_ActiveInHierarchy)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    found.Add(c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.Collect(type, includeInactive, found, firstOnly);
                if (firstOnly && found.Count > 0)
                {
                    return;
                }
            }
        }

        // Calls the named method on every MonoBehaviour of this object, disabled ones too.
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    Messages.Send(mb, methodName, value);
                }
            }
        }
    }
}
