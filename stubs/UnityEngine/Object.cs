// Stand-in for Unity's UnityEngine.Object: names, "fake null" after Destroy, Instantiate, Destroy, find by type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;

        private int m_InstanceId;
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceId = ++s_NextId;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value ?? string.Empty;
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return Same(this, (Object)other);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        private static bool Same(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y)
        {
            return Same(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !Same(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        // Copies an asset (anything that is neither a GameObject nor a Component).
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextId;
            return copy;
        }

        public static Object Instantiate(Object original)
        {
            return Runtime.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Runtime.Instantiate(original);
        }

        public static void Destroy(Object obj)
        {
            Runtime.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            Runtime.Destroy(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // This stub flags any GameObject, root or child; Unity keeps only root GameObjects
            // this way and warns for others.
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.m_DontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Runtime.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T)
                {
                    found.Add((T)(Object)go);
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (c is T && !c.m_Destroyed)
                    {
                        found.Add((T)(Object)c);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
