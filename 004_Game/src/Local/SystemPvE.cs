/*
 * Generic singleton base that loads PvE elements from JSON strings and keeps them both in load
 * order and by integer id. Load clears both collections, deserializes each string through
 * Manager.Deserialize, drops null, invalid and duplicate-id elements, and calls OnElementLoaded
 * for each kept element and OnLoadComplete at the end. Subclasses override these hooks and may
 * reorder the list after Load. Ids and validity are read from Area or Instance.
 */
using UnityEngine;

using System.Collections.Generic;


namespace Local
{
    public abstract class SystemPvE<System, Type> : SingletonBehaviour<System>
        where System : SystemPvE<System, Type>
        where Type : class
    {
        /// <summary>
        /// Holds the same elements as idToElement, in load order unless a subclass reorders it.
        /// </summary>
        protected List<Type> elements = new List<Type>();
        /// <summary>
        /// Keys are boxed int ids; boxed ints compare by value, so GetById's int lookup matches
        /// them.
        /// </summary>
        protected Dictionary<object, Type> idToElement = new Dictionary<object, Type>();

        #region METHODS_PUBLIC

        public int Count { get { return elements.Count; } }

        public Type GetByIndex(int index)
        {
            // Out-of-range indices, including -1, return null instead of throwing.
            if (index < 0 || index >= Count)
            {
                return null;
            }

            return elements[index];
        }

        public Type GetById(int id)
        {
            return idToElement.ContainsKey(id) ? idToElement[id] : null;
        }

        public int GetIndex(Type instance)
        {
            if (instance == null)
            {
                return -1;
            }

            // Linear scan with reference equality; returns -1 for null or an element not in the
            // list.
            for (int i = 0, count = elements.Count; i < count; i++)
            {
                if (elements[i] == instance)
                {
                    return i;
                }
            }

            return -1;
        }

        public virtual void Load(params string[] jsons)
        {
            // Cleared first, so a reload or an empty input never keeps old elements.
            elements.Clear();
            idToElement.Clear();

            // Empty input returns early without calling OnLoadComplete.
            if (jsons == null || jsons.Length < 1)
            {
                Debug.LogWarning(typeof(System).Name + ".Load(empty json-list)");
                return;
            }

            for (int i = 0, count = jsons.Length; i < count; i++)
            {
                Type element = Manager.Deserialize<Type>(jsons[i], null);
                if (element != null && IsElementValid(element))
                {
                    int id = GetElementId(element);
                    // The first element with a given id wins; later duplicates are logged and
                    // dropped.
                    if (idToElement.ContainsKey(id))
                    {
                        Debug.LogWarning(typeof(System).Name + " already contains element with id = " + id);
                        continue;
                    }

                    idToElement.Add(id, element);

                    elements.Add(element);

                    OnElementLoaded(element);
                }
            }

            // Runs even when every element was rejected; the empty warning comes after it.
            OnLoadComplete();

            if (elements.Count < 1)
            {
                Debug.LogWarning(typeof(System).Name + ".elements is empty");
            }
        }

        #endregion
        #region METHODS_PROTECTED

        protected virtual void OnElementLoaded(Type element)
        {
            // do nothing
        }

        protected virtual void OnLoadComplete()
        {
            // do nothing
        }

        #endregion
        #region METHODS_PRIVATE

        protected int GetElementId(Type element)
        {
            if (element == null)
            {
                return -1;
            }

            // Any type other than Area is read as Instance.
            if (element is Area) { return (element as Area).Id; }
            else { return (element as Instance).Id; }
        }

        protected bool IsElementValid(Type element)
        {
            if (element == null)
            {
                return false;
            }

            if (element is Area) { return (element as Area).IsValid; }
            else { return (element as Instance).IsValid; }
        }

        #endregion
    }
}
