/*
 * Instances register under the value of their first instance field marked with
 * MultitoneIdAttribute, which is found by reflection. The static members then look instances up,
 * enumerate them and remove them by key or by reference. MultitonBehaviourUtils performs the same
 * lookup for callers that hold only a System.Type and an untyped id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Keyed registry. Each closed generic type has its own static dictionary, and registration runs
/// through IInitialization.Initialize.
/// </summary>
public abstract class MultitonBehaviour<Key, Type> : IInitialization, IMultitonBehaviour where Type : MultitonBehaviour<Key, Type>
{
    protected MultitonBehaviour() { }

    private static readonly Dictionary<Key, Type> instances = new Dictionary<Key, Type>();

    /// <summary>
    /// Callable only through an IInitialization reference, such as in RegieterMulitone. A false
    /// result from AddSelf, caused by a duplicate key or a missing marked field, is discarded.
    /// </summary>
    void IInitialization.Initialize()
    {
        AddSelf();
    }

    public static Type GetInstance(Key key)
    {
        // A null key or an unknown key yields null instead of throwing.
        return key != null ? instances.ContainsKey(key) ? instances[key] : null : null;
    }

    public static int Count { get { return instances.Count; } }

    /// <summary>
    /// Null values are skipped. The action must not add or remove instances, since the dictionary
    /// is being enumerated.
    /// </summary>
    public static void ForEach(Action<Type> action)
    {
        if (action == null || instances == null || instances.Count < 1) return;

        foreach (var pair in instances)
            if (pair.Value != null)
                action(pair.Value);
    }

    public static void ForEach(Action<Key, Type> action)
    {
        if (action == null || instances == null || instances.Count < 1) return;

        foreach (var pair in instances)
            if (pair.Value != null)
                action(pair.Key, pair.Value);
    }

	public static IEnumerable<Type> AllInstances
	{
		get
		{
			if (instances == null || instances.Count < 1)
				yield break;

			foreach (var pair in instances)
				if (pair.Value != null)
					yield return pair.Value;
		}
	}

	public static IEnumerable<KeyValuePair<Key, Type>> AllPairs
	{
		get
		{
			if (instances == null || instances.Count < 1)
				yield break;

			foreach (var pair in instances)
				if (pair.Value != null)
					yield return pair;
		}
	}

	public static bool Add(Key key, Type instance)
    {
        // A duplicate key keeps the first instance and returns false.
        if (instance == null || instances.ContainsKey(key)) return false;

        instances.Add(key, instance);
        return true;
    }

    public static bool Add(Type instance)
    {
        return instance != null && instance.AddSelf();
    }

    public static bool Remove(Key key)
    {
        if (instances == null || !instances.ContainsKey(key)) return false;

        instances.Remove(key);

        return true;
    }

    public static bool Remove(Type instance)
    {
        if (instances == null || instances.Count < 1) return false;

        // The method returns right after the removal, so the modified dictionary is never
        // enumerated further, and only the first matching entry is removed.
        foreach (var pair in instances)
            if (pair.Value == instance)
            {
                instances.Remove(pair.Key);
                return true;
            }

        return false;
    }

    public static void Clear()
    {
        if (instances == null || instances.Count < 1) return;

        instances.Clear();
    }

    /// <summary>
    /// Walks from the runtime type up through its bases, so private fields declared in base classes
    /// are also checked. The first field whose attribute is exactly MultitoneIdAttribute supplies
    /// the key, and its value must unbox to Key. For example, a marked int field holding 7
    /// registers under key 7 when Key is int.
    /// </summary>
    private bool AddSelf()
    {
        for (var type = GetType(); type != typeof(object) && type != null; type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (var attribute in field.GetCustomAttributes(true))
                {
                    if (attribute.GetType() == typeof(MultitoneIdAttribute))
                    {
                        return Add((Key)field.GetValue(this), this as Type);
                    }
                }
            }
        }
              
      
        return false;
    }
}

public class MultitonBehaviourUtils
{
    /// <summary>
    /// Returns the first type in the chain whose name contains MultitonBehaviour, starting with the
    /// given type itself, and throws when none does.
    /// </summary>
    public static Type MultitonBaseFinder(Type inheritType)
    {
        var base_type = inheritType;

        while (base_type != null && !base_type.Name.Contains("MultitonBehaviour") && base_type != typeof(object)) base_type = base_type.BaseType;

        if (base_type == null || !base_type.Name.Contains("MultitonBehaviour"))
        {
            throw new Exception("Покытка получить Base multiton не у мультитона");
        }

        return base_type;
    }

    public static void RegieterMulitone(System.Object multiton)
    {
        // The object must implement IInitialization, otherwise the cast gives null and the call
        // throws.
        if (multiton != null)
            (multiton as IInitialization).Initialize();
    }

    public static System.Object GetMultitonById(System.Object id, System.Type inheritType)
    {
        var base_type = MultitonBaseFinder(inheritType);

        // A base found from a concrete subclass is a closed generic type, so its static
        // GetInstance can be invoked with a null target. The id must be of that type's Key.
        var method = base_type.GetMethod("GetInstance", BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        return method.Invoke(null, new System.Object[] { id });
    }
}
