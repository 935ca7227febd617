// Stand-in for the Unity engine (UnityEngine), which can't be had here: objects, the GameObject and
// component hierarchy, and Instantiate. Plain own code with only the members that are called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        private readonly int m_id = ++s_nextId;
        internal bool m_destroyed;
        private string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }

        public int GetInstanceID() => m_id;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || ((a is null || a.m_destroyed) && (b is null || b.m_destroyed));

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;

        public override int GetHashCode() => m_id;

        public override string ToString() => name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component source && !(source is Transform))
                    CopyFields(source, pair.Value, map);
            }

            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.AwakeTree(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer, m_activeSelf = original.m_activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;

            foreach (Component component in original.m_components.Skip(1))
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));

            foreach (Transform child in original.transform.m_children)
                CopyTree(child.gameObject, copy.transform, map);

            return copy;
        }

        // Copies what Unity serializes: public fields, with references into the copied hierarchy
        // pointing at the copy. Private fields keep the values their initializers give.
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)) && TryCopy(field.GetValue(source), field.FieldType, map, out object value))
                        field.SetValue(target, value);
                }
            }
        }

        private static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value is Object obj)
                copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            else if (value is Array array)
            {
                Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    TryCopy(array.GetValue(i), type.GetElementType(), map, out object element);
                    newArray.SetValue(element, i);
                }
                copy = newArray;
            }
            else if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var newList = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    TryCopy(item, type.GetGenericArguments()[0], map, out object element);
                    newList.Add(element);
                }
                copy = newList;
            }
            else if (value != null && !type.IsValueType && type != typeof(string))
            {
                // A null field of a [Serializable] class reaches this method as null and is copied
                // as null. Unity's serialization gives such a field a new instance instead.
                if (!type.IsDefined(typeof(SerializableAttribute), false) || value is IEnumerable)
                    return false;
                copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
            }
            return true;
        }

        /// <summary>
        /// This stub destroys at once, and DestroyImmediate below does the same. Unity's Destroy
        /// defers the destruction until after the current frame's update loop, so in Unity the
        /// object still compares unequal to null for the rest of that frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;

            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToList())
                    Destroy(child.gameObject);
                foreach (Component component in go.m_components.ToList())
                    Destroy(component);
                go.transform.parent = null;
                go.m_destroyed = true;
                Engine.s_objects.Remove(go);
            }
            else if (obj is Component component)
            {
                // Unity sends OnDisable to an enabled, active behaviour before OnDestroy. This
                // stub sends only OnDestroy.
                if (component is MonoBehaviour behaviour && behaviour.m_awoken)
                    Engine.Call(behaviour, "OnDestroy");
                if (!(component is Transform))
                    component.gameObject.m_components.Remove(component);
                // A Transform reached here directly is marked destroyed while its GameObject lives
                // on. Unity refuses to destroy a Transform on its own.
                component.m_destroyed = true;
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        // Set on prefab assets: they get no Awake, Start or Update, as in Unity.
        internal bool m_asset;

        public int layer;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Attach(new Transform());
            Engine.s_objects.Add(this);
        }

        public Transform transform => (Transform)m_components[0];

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool IsLive => !m_destroyed && !transform.root.gameObject.m_asset;

        public void SetActive(bool value)
        {
            m_activeSelf = value;
            if (value)
                Engine.AwakeTree(this);
        }

        internal Component Attach(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type, true));
            if (IsLive && activeInHierarchy && component is MonoBehaviour behaviour)
                Engine.Awake(behaviour);
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return new T[0];

            return m_components.OfType<T>()
                .Concat(transform.m_children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject.transform;

        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        private Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        // Positions ignore the parents' scale; rotations compose.
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => m_parent;
            // In this stub, localPosition, localRotation and localScale stay as they were, so the
            // world position moves with the new parent. Unity's parent setter keeps the world
            // position, rotation and scale.
            set
            {
                m_parent?.m_children.Remove(this);
                m_parent = value;
                value?.m_children.Add(this);
            }
        }

        public Transform root => m_parent == null ? this : m_parent.root;

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition;
            set => localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found?.m_children.FirstOrDefault(child => child.name == part);
            }
            return found;
        }

        public bool IsChildOf(Transform parent) => this == parent || (m_parent != null && m_parent.IsChildOf(parent));
    }
}
