// Stand-in for the Unity engine: Object, GameObject, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Models engine objects in memory. An Object reads as false once destroyed. A GameObject owns
    /// a list of components led by its Transform and registers with EngineLoop. Active state passes
    /// down the Transform tree so that EngineLoop can wake or sleep each MonoBehaviour. Instantiate
    /// copies a GameObject tree in two passes: first it creates the objects and a map from
    /// originals to copies, then it copies component fields through that map. Transforms combine
    /// local position, rotation and scale up the parent chain, and RectTransform adds a centred
    /// size.
    /// </summary>
    public class Object
    {
        string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// False for a null reference and for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.m_destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !x;
            bool yNull = !y;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return !this;
            }
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            EngineLoop.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineLoop.Destroy(obj, true);
        }

        public static Object Instantiate(Object original)
        {
            return InstantiateCore(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)InstantiateCore(original, true, position, rotation);
        }

        /// <summary>
        /// First live component (or GameObject) of the type on an active GameObject.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineLoop.SnapshotGameObjects())
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                foreach (Component c in go.m_components)
                {
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copy used by Instantiate for objects that are neither GameObjects nor components.
        /// </summary>
        internal virtual Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_destroyed = false;
            return copy;
        }

        static Object InstantiateCore(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component != null)
            {
                go = component.m_gameObject;
            }
            if (go == null)
            {
                Object copy = original.CloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
            GameObject root = GameObject.CloneTree(go, null, map);
            root.name = go.name + "(Clone)";
            if (place)
            {
                root.m_transform.m_localPosition = position;
                root.m_transform.m_localRotation = Quaternion.Normalized(rotation);
            }
            else
            {
                root.m_transform.m_localPosition = go.m_transform.position;
                root.m_transform.m_localRotation = go.m_transform.rotation;
            }
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                {
                    // Every instance field is copied, private ones included, as a shallow
                    // reference unless it points at a remapped Object. Unity's Instantiate copies
                    // only serialized fields, and it gives the copy its own instances of
                    // serializable non-Object values.
                    Component.CopyFields(from, (Component)pair.Value, map);
                }
            }
            if (root.activeInHierarchy)
            {
                root.PropagateActive(true);
            }
            if (component != null)
            {
                return map[component];
            }
            return root;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponentAttribute : Attribute
    {
        internal readonly Type[] m_types;

        public RequireComponentAttribute(Type requiredComponent)
        {
            m_types = new[] { requiredComponent };
        }

        public RequireComponentAttribute(Type requiredComponent, Type requiredComponent2)
        {
            m_types = new[] { requiredComponent, requiredComponent2 };
        }
    }

    public sealed class GameObject : Object
    {
        [ThreadStatic]
        internal static GameObject s_constructing;

        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            Init(name, false);
        }

        public GameObject(string name, params Type[] components)
        {
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Init(name, rect);
            if (components != null)
            {
                foreach (Type type in components)
                {
                    if (type != null && !typeof(Transform).IsAssignableFrom(type))
                    {
                        AddComponent(type);
                    }
                }
            }
        }

        GameObject(string name, bool rect)
        {
            Init(name, rect);
        }

        void Init(string objectName, bool rect)
        {
            name = objectName;
            m_transform = (Transform)CreateComponent(rect ? typeof(RectTransform) : typeof(Transform));
            m_components.Add(m_transform);
            EngineLoop.Register(this);
        }

        /// <summary>
        /// The first active GameObject of that name, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.SnapshotGameObjects())
            {
                // Only the whole name is compared here. Unity's Find also reads a name containing
                // '/' as a path through the hierarchy, such as Parent/Child.
                if (!go.m_destroyed && go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        /// <summary>
        /// Any integer is kept here. Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (t.m_gameObject != null && !t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            m_activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after)
            {
                PropagateActive(after);
            }
        }

        /// <summary>
        /// Tells the behaviours of this object and of its active children that they became
        /// active (Awake, OnEnable) or inactive (OnDisable, coroutines stopped).
        /// </summary>
        internal void PropagateActive(bool active)
        {
            if (m_destroyed || !m_activeSelf)
            {
                return;
            }
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed)
                {
                    continue;
                }
                if (active)
                {
                    EngineLoop.Activate(mb);
                }
                else
                {
                    EngineLoop.Deactivate(mb);
                }
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                if (child.m_gameObject != null)
                {
                    child.m_gameObject.PropagateActive(active);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null)
            {
                throw new ArgumentNullException("componentType");
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent asking for invalid type " + componentType.FullName);
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
                {
                    ReplaceTransform();
                }
                return m_transform;
            }
            foreach (RequireComponentAttribute required in componentType.GetCustomAttributes(typeof(RequireComponentAttribute), true))
            {
                foreach (Type type in required.m_types)
                {
                    if (type != null && GetComponent(type) == null)
                    {
                        AddComponent(type);
                    }
                }
            }
            Component c = CreateComponent(componentType);
            m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineLoop.Register(mb);
                if (activeInHierarchy)
                {
                    EngineLoop.Activate(mb);
                }
            }
            return c;
        }

        void ReplaceTransform()
        {
            Transform old = m_transform;
            RectTransform rect = (RectTransform)CreateComponent(typeof(RectTransform));
            rect.m_localPosition = old.m_localPosition;
            rect.m_localRotation = old.m_localRotation;
            rect.m_localScale = old.m_localScale;
            rect.m_parent = old.m_parent;
            if (old.m_parent != null)
            {
                int index = old.m_parent.m_children.IndexOf(old);
                old.m_parent.m_children[index] = rect;
            }
            foreach (Transform child in old.m_children)
            {
                child.m_parent = rect;
                rect.m_children.Add(child);
            }
            old.m_children.Clear();
            old.m_destroyed = true;
            m_components[m_components.IndexOf(old)] = rect;
            m_transform = rect;
        }

        Component CreateComponent(Type type)
        {
            GameObject previous = s_constructing;
            s_constructing = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                s_constructing = previous;
            }
            c.m_gameObject = this;
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// This object's component, else the first one found depth-first among active children;
        /// nothing on an inactive object.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            return FindInChildren<T>(this);
        }

        static T FindInChildren<T>(GameObject go)
        {
            T found = go.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in go.m_transform.m_children)
            {
                GameObject childObject = child.m_gameObject;
                if (childObject != null && !childObject.m_destroyed && childObject.m_activeSelf)
                {
                    found = FindInChildren<T>(childObject);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        /// <summary>
        /// Copies the object, its components (without their field values yet) and its children,
        /// recording every original-to-copy pair in map; no message is sent.
        /// </summary>
        internal static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, original.m_transform is RectTransform);
            copy.m_activeSelf = original.m_activeSelf;
            copy.layer = original.layer;
            copy.m_transform.CopyLocalFrom(original.m_transform);
            if (parent != null)
            {
                copy.m_transform.m_parent = parent;
                parent.m_children.Add(copy.m_transform);
            }
            map[original] = copy;
            map[original.m_transform] = copy.m_transform;
            foreach (Component c in original.m_components)
            {
                if (c.m_destroyed || c is Transform)
                {
                    continue;
                }
                Component made = copy.CreateComponent(c.GetType());
                copy.m_components.Add(made);
                MonoBehaviour mb = made as MonoBehaviour;
                if (mb != null)
                {
                    EngineLoop.Register(mb);
                }
                map[c] = made;
            }
            foreach (Transform child in original.m_transform.m_children)
            {
                if (child.m_gameObject != null && !child.m_gameObject.m_destroyed)
                {
                    CloneTree(child.m_gameObject, copy.m_transform, map);
                }
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public Component()
        {
            m_gameObject = GameObject.s_constructing;
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject != null ? m_gameObject.m_transform : null; }
        }

        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : base.name; }
            set
            {
                if (m_gameObject != null)
                {
                    m_gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public T GetComponent<T>()
        {
            return m_gameObject != null ? m_gameObject.GetComponent<T>() : default(T);
        }

        /// <summary>
        /// Called on a copy made by Instantiate once its fields are copied.
        /// </summary>
        internal virtual void AfterCopy()
        {
        }

        /// <summary>
        /// Shallow copy of the instance fields declared from the component's own type down to
        /// Behaviour (MonoBehaviour's engine state excluded); a reference to an object of the
        /// copied hierarchy is redirected to its copy.
        /// </summary>
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour))
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(from);
                    Object reference = value as Object;
                    Object mapped;
                    if (!ReferenceEquals(reference, null) && map.TryGetValue(reference, out mapped))
                    {
                        value = mapped;
                    }
                    field.SetValue(to, value);
                }
            }
            to.AfterCopy();
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        /// <summary>
        /// Only a setter exists here, unlike Unity's enabled, which can also be read.
        /// </summary>
        public bool enabled
        {
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null)
                {
                    EngineLoop.EnabledChanged(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopAllCoroutines(this);
        }
    }

    public sealed class Camera : Behaviour
    {
    }

    public class Transform : Component
    {
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition
        {
            get { return m_localPosition; }
        }

        public Quaternion localRotation
        {
            set { m_localRotation = Quaternion.Normalized(value); }
        }

        public Vector3 localScale
        {
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPointInternal(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPointInternal(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : Quaternion.Normalized(m_parent.rotation * m_localRotation); }
            set
            {
                Quaternion world = Quaternion.Normalized(value);
                m_localRotation = m_parent == null ? world : Quaternion.Normalized(Quaternion.Inverse(m_parent.rotation) * world);
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        public Transform parent
        {
            set { SetParent(value); }
        }

        /// <summary>
        /// Moves this transform under p (null: to the root), keeping its world position,
        /// rotation and scale.
        /// </summary>
        public void SetParent(Transform p)
        {
            if (ReferenceEquals(p, m_parent))
            {
                return;
            }
            if (!ReferenceEquals(p, null) && (ReferenceEquals(p, this) || p.IsBelow(this)))
            {
                Debug.LogError("Cannot make '" + name + "' a child of itself or of one of its children.");
                return;
            }
            bool wasActive = m_gameObject != null && m_gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = LossyScale();
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = p;
            if (p != null)
            {
                p.m_children.Add(this);
            }
            position = worldPosition;
            rotation = worldRotation;
            if (p == null)
            {
                m_localScale = worldScale;
            }
            else
            {
                Vector3 s = p.LossyScale();
                m_localScale = new Vector3(Divide(worldScale.x, s.x), Divide(worldScale.y, s.y), Divide(worldScale.z, s.z));
            }
            if (m_gameObject != null)
            {
                bool isActive = m_gameObject.activeInHierarchy;
                if (isActive != wasActive)
                {
                    m_gameObject.PropagateActive(isActive);
                }
            }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count)
            {
                // Unity throws a UnityException with this message, so code that catches
                // UnityException would miss this ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            }
            return m_children[index];
        }

        /// <summary>
        /// Moves this transform to place index among its parent's children.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
                m_parent.m_children.Insert(Math.Max(0, Math.Min(index, m_parent.m_children.Count)), this);
            }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }

        /// <summary>
        /// Turns by angle degrees about axis given in this transform's own space.
        /// </summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>
        /// Turns by Euler angles (degrees) in this transform's own space.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        bool IsBelow(Transform ancestor)
        {
            for (Transform t = m_parent; t != null; t = t.m_parent)
            {
                if (ReferenceEquals(t, ancestor))
                {
                    return true;
                }
            }
            return false;
        }

        internal Vector3 TransformPointInternal(Vector3 p)
        {
            Vector3 r = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent == null ? r : m_parent.TransformPointInternal(r);
        }

        internal Vector3 InverseTransformPointInternal(Vector3 p)
        {
            Vector3 local = m_parent == null ? p : m_parent.InverseTransformPointInternal(p);
            Vector3 v = Quaternion.Inverse(m_localRotation) * (local - m_localPosition);
            return new Vector3(Divide(v.x, m_localScale.x), Divide(v.y, m_localScale.y), Divide(v.z, m_localScale.z));
        }

        internal Vector3 LossyScale()
        {
            return m_parent == null ? m_localScale : Vector3.Scale(m_parent.LossyScale(), m_localScale);
        }

        internal virtual void CopyLocalFrom(Transform other)
        {
            m_localPosition = other.m_localPosition;
            m_localRotation = other.m_localRotation;
            m_localScale = other.m_localScale;
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }

    /// <summary>
    /// A UI rect on a screen-space overlay canvas: anchors and pivot at the centres, so the
    /// anchored position is the local position and the size is sizeDelta.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_localPosition.x, m_localPosition.y); }
            set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; }
        }

        /// <summary>
        /// World corners: bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            float hx = m_sizeDelta.x / 2f;
            float hy = m_sizeDelta.y / 2f;
            Matrix4x4 m = localToWorldMatrix;
            fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(-hx, -hy, 0f));
            fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(-hx, hy, 0f));
            fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(hx, hy, 0f));
            fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(hx, -hy, 0f));
        }

        internal override void CopyLocalFrom(Transform other)
        {
            base.CopyLocalFrom(other);
            RectTransform rect = other as RectTransform;
            if (rect != null)
            {
                m_sizeDelta = rect.m_sizeDelta;
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// On a screen-space overlay canvas world x, y are screen pixels; no camera projection is
        /// modelled, so any camera gives the same point.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return new Vector2(worldPoint.x, worldPoint.y);
        }
    }
}
