// Stand-in for Unity's serializer: empty values for new components' fields, and field copies for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>
        /// Nested copying and empty-filling stop at seven levels here, while Unity's serialization
        /// depth limit is ten.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Assembly s_Engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // Serialized fields: public or [SerializeField] ones, and all the state of the engine's own types.
        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (f.IsPublic || t.Assembly == s_Engine || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        // A plain class the serializer writes out field by field.
        private static bool IsSerializableClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.Assembly == s_Engine)
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            }
            if (IsList(t))
            {
                return IsSerializableElement(t.GetGenericArguments()[0]);
            }
            return IsSerializableClass(t);
        }

        private static bool IsSerializableElement(Type t)
        {
            return !t.IsArray && !IsList(t) && IsSerializableType(t);
        }

        private static object New(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // As the serializer leaves a new script: null strings, arrays, lists and serializable classes become empty.
        internal static void FillEmpty(object target)
        {
            FillEmpty(target, 0);
        }

        private static void FillEmpty(object target, int depth)
        {
            foreach (FieldInfo f in FieldsOf(target.GetType()))
            {
                if (f.DeclaringType.Assembly == s_Engine || f.GetValue(target) != null)
                {
                    continue;
                }
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string))
                {
                    value = string.Empty;
                }
                else if (t.IsArray && t.GetArrayRank() == 1)
                {
                    value = Array.CreateInstance(t.GetElementType(), 0);
                }
                else if (IsList(t))
                {
                    value = Activator.CreateInstance(t);
                }
                else if (depth < MaxDepth && IsSerializableClass(t))
                {
                    value = New(t);
                    FillEmpty(value, depth + 1);
                }
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        // Copies the serialized fields, pointing references into the cloned hierarchy at their clones.
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in FieldsOf(source.GetType()))
            {
                object copy;
                if (TryCopy(f.GetValue(source), map, depth, out copy))
                {
                    f.SetValue(target, copy);
                }
            }
        }

        private static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null)
            {
                return true;
            }
            if (value is Object)
            {
                Object mapped;
                if (map.TryGetValue((Object)value, out mapped))
                {
                    copy = mapped;
                }
                return true;
            }
            Type t = value.GetType();
            // Every value type is copied as it stands, including structs without [Serializable]
            // that Unity does not serialize and so would not carry over to a clone.
            if (t.IsValueType || t == typeof(string))
            {
                return true;
            }
            if (depth >= MaxDepth || !IsSerializableType(t))
            {
                return false;
            }
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element;
                    if (TryCopy(source.GetValue(i), map, depth + 1, out element))
                    {
                        array.SetValue(element, i);
                    }
                }
                copy = array;
                return true;
            }
            if (IsList(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    object element;
                    list.Add(TryCopy(item, map, depth + 1, out element) ? element : null);
                }
                copy = list;
                return true;
            }
            object instance;
            try
            {
                // The copy is built from the value's runtime type, so a derived instance stays
                // derived; Unity's default serialization writes such a field as its declared type.
                instance = New(t);
            }
            catch (Exception)
            {
                return false;
            }
            CopyFields(value, instance, map, depth + 1);
            copy = instance;
            return true;
        }

        // Clones a hierarchy: objects first, then each component's fields. The clone is not yet active.
        internal static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            List<Component> sources = new List<Component>();
            GameObject root = CreateNodes(original, null, map, sources);
            foreach (Component source in sources)
            {
                Component clone = (Component)map[source];
                CopyFields(source, clone, map, 0);
                Behaviour behaviour = source as Behaviour;
                if (behaviour != null)
                {
                    ((Behaviour)clone).m_Enabled = behaviour.m_Enabled;
                }
                MonoBehaviour mb = clone as MonoBehaviour;
                if (mb != null)
                {
                    FillEmpty(mb);
                    Runtime.RegisterBehaviour(mb);
                }
            }
            return root;
        }

        private static GameObject CreateNodes(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = GameObject.CreateDormant(source.name, source.m_Transform is RectTransform, source.m_ActiveSelf);
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            go.m_Transform.CopyLocalFrom(source.m_Transform);
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.m_GameObject = go;
                go.m_Components.Add(clone);
                map[c] = clone;
                sources.Add(c);
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                CreateNodes(child.m_GameObject, go.m_Transform, map, sources);
            }
            return go;
        }
    }
}
