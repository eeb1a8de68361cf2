// Stand-in for Unity's GameObject (UnityEngine): a named, layered, tagged holder of components with a Transform, active state and the scene-wide Find queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every live GameObject in creation order: the "scene".
        private static readonly List<GameObject> s_All = new List<GameObject>();

        [ThreadStatic] internal static GameObject s_Constructing;

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true)
        {
            AddComponentInternal(typeof(Transform));
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            if (components == null) return;
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        private GameObject(string name, bool register)
        {
            this.name = name;
            if (register) s_All.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_Transform; } }

        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed) return false;
                Transform parent = m_Transform != null ? m_Transform.m_Parent : null;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineLoop.SyncActiveState(this);
        }

        // ---------- components ----------

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) throw new MissingReferenceException("The GameObject has been destroyed but you are still trying to access it.");
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
                return null;
            }

            // Components listed by [RequireComponent] are added first, as Unity does.
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null) AddComponent(required);
                }
            }

            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    return ReplaceTransform();
                }
                Debug.LogError("AddComponent: '" + name + "' already has a Transform.");
                return null;
            }

            Component component = AddComponentInternal(componentType);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                EngineLoop.SyncBehaviour(behaviour);
            }
            return component;
        }

        private Component AddComponentInternal(Type componentType)
        {
            GameObject previous = s_Constructing;
            s_Constructing = this;
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                s_Constructing = previous;
            }
            component.m_GameObject = this;
            m_Components.Add(component);
            Transform t = component as Transform;
            if (t != null) m_Transform = t;
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null) EngineLoop.Register(behaviour);
            return component;
        }

        // A plain Transform becomes a RectTransform in place: same hierarchy and local values.
        private RectTransform ReplaceTransform()
        {
            Transform old = m_Transform;
            GameObject previous = s_Constructing;
            s_Constructing = this;
            RectTransform rt;
            try
            {
                rt = new RectTransform();
            }
            finally
            {
                s_Constructing = previous;
            }
            rt.m_GameObject = this;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            if (old.m_Parent != null)
            {
                int index = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[index] = rt;
            }
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.localPosition = old.localPosition;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            return rt;
        }

        internal void RemoveComponent(Component component)
        {
            m_Components.Remove(component);
        }

        internal Component[] ComponentsSnapshot()
        {
            return m_Components.ToArray();
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            CollectOwn(result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive, true);
            return result.Count > 0 ? result[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive, false);
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var result = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) t.gameObject.CollectOwn(result);
            }
            return result.ToArray();
        }

        private void CollectOwn<T>(List<T> result)
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed) result.Add((T)(object)c);
            }
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            CollectOwn(result);
            if (firstOnly && result.Count > 0) return;
            foreach (Transform child in m_Transform.m_Children)
            {
                child.gameObject.CollectInChildren(result, includeInactive, firstOnly);
                if (firstOnly && result.Count > 0) return;
            }
        }

        // ---------- scene queries ----------

        internal static GameObject[] AllSnapshot()
        {
            return s_All.ToArray();
        }

        internal static void Unregister(GameObject go)
        {
            s_All.Remove(go);
        }

        internal static int RootIndex(GameObject go)
        {
            int index = 0;
            foreach (GameObject other in s_All)
            {
                if (other == go) return index;
                if (other.m_Transform != null && other.m_Transform.m_Parent == null) index++;
            }
            return index;
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in s_All)
                {
                    if (go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    Transform found = go.m_Transform.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            foreach (GameObject go in s_All)
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in s_All)
            {
                if (go.m_Tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var result = new List<GameObject>();
            foreach (GameObject go in s_All)
            {
                if (go.m_Tag == tag && go.activeInHierarchy) result.Add(go);
            }
            return result.ToArray();
        }

        // ---------- Instantiate support ----------

        // Copies the hierarchy under source: new GameObjects, components copied field by field
        // (MemberwiseClone) and their references into the copied hierarchy re-pointed at the copies.
        // No messages are sent here; the caller activates the copy.
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copies = new List<Component>();
            GameObject root = CloneNode(source, null, map, copies);
            foreach (Component copy in copies)
            {
                RemapFields(copy, map);
            }
            return root;
        }

        private static GameObject CloneNode(GameObject source, Transform parentCopy, Dictionary<Object, Object> map, List<Component> copies)
        {
            var go = new GameObject(source.name, true);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.layer = source.layer;
            go.m_Tag = source.m_Tag;
            map[source] = go;
            foreach (Component original in source.m_Components)
            {
                if (original.m_Destroyed) continue;
                var copy = (Component)original.ShallowCopy();
                copy.m_GameObject = go;
                copy.OnCloned();
                go.m_Components.Add(copy);
                Transform t = copy as Transform;
                if (t != null)
                {
                    go.m_Transform = t;
                    t.m_Parent = parentCopy;
                    if (parentCopy != null) parentCopy.m_Children.Add(t);
                }
                MonoBehaviour behaviour = copy as MonoBehaviour;
                if (behaviour != null) EngineLoop.Register(behaviour);
                map[original] = copy;
                copies.Add(copy);
            }
            foreach (Transform child in source.m_Transform.m_Children.ToArray())
            {
                if (!child.m_Destroyed) CloneNode(child.gameObject, go.m_Transform, map, copies);
            }
            return go;
        }

        private static void RemapFields(Component copy, Dictionary<Object, Object> map)
        {
            for (Type type = copy.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour)
                 && type != typeof(Component) && type != typeof(Transform) && type != typeof(RectTransform); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copy);
                    if (value == null) continue;
                    if (value is Events.UnityEventBase)
                    {
                        // Unity copies only the listeners set in the editor (none here); runtime ones stay with the original.
                        field.SetValue(copy, Activator.CreateInstance(value.GetType(), true));
                        continue;
                    }
                    Object reference = value as Object;
                    Object mapped;
                    if (reference != null)
                    {
                        if (map.TryGetValue(reference, out mapped)) field.SetValue(copy, mapped);
                        continue;
                    }
                    Array array = value as Array;
                    if (array != null && array.Rank == 1 && IsObjectElement(array.GetType().GetElementType()))
                    {
                        var newArray = (Array)array.Clone();
                        for (int i = 0; i < newArray.Length; i++)
                        {
                            Object element = newArray.GetValue(i) as Object;
                            if (element != null && map.TryGetValue(element, out mapped)) newArray.SetValue(mapped, i);
                        }
                        field.SetValue(copy, newArray);
                        continue;
                    }
                    Type valueType = value.GetType();
                    if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>)
                        && IsObjectElement(valueType.GetGenericArguments()[0]))
                    {
                        var newList = (IList)Activator.CreateInstance(valueType);
                        foreach (object item in (IList)value)
                        {
                            Object element = item as Object;
                            newList.Add(element != null && map.TryGetValue(element, out mapped) ? mapped : item);
                        }
                        field.SetValue(copy, newList);
                    }
                }
            }
        }

        private static bool IsObjectElement(Type elementType)
        {
            return typeof(Object).IsAssignableFrom(elementType);
        }
    }
}
