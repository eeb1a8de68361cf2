/*
 * Wraps a dictionary type T behind add, set and remove methods, and keeps reusable List copies of
 * its keys and values that are rebuilt lazily on the first read after a change. Every mutating
 * method raises both stale flags together, so the two lists come from the same dictionary state
 * and pair up by index. LpDictinary and LpSortedList fix T to Dictionary or SortedList, and the
 * latter yields the lists in key order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Elsarex.Framework
{
	public class LpKeyValueCollection<T, K, V>
		where T : IDictionary<K, V>, new ()
	{
		protected LpKeyValueCollection()
		{
			isKeysModified = true;
			isValuesModified = true;
			dic = new T();
			keys.Clear();
			values.Clear();
		}

		IDictionary<K, V> dic;

		List<K> keys = new List<K>(10);
		List<V> values = new List<V>(10);

		bool isKeysModified;
		bool isValuesModified;

		#region PUBLIC

		public List<K> Keys
		{
			// Returns the same list instance on every read, refilled in place, so a list a caller
			// holds changes after the next mutation and read. Capacity grows to twice the count
			// when too small: 12 entries against capacity 10 give 24.
			get
			{
				if (isKeysModified)
				{
					int size = dic.Count;
					if (keys.Capacity < size)
					{
						keys.Capacity = size * 2;
					}
					keys.Clear();

					foreach (K key in dic.Keys)
					{
						keys.Add(key);
					}
					isKeysModified = false;
				}
				
				return keys;
			}
		}

		public List<V> Values
		{
			get
			{
				if (isValuesModified)
				{
					int size = dic.Count;
					if (values.Capacity < size)
					{
						values.Capacity = size * 2;
					}
					values.Clear();
					
					foreach (V value in dic.Values)
					{
						values.Add(value);
					}
					isValuesModified = false;
				}
				
				return values;
			}
		}

		public V this[K key]
		{
			get
			{
				return this.dic[key];
			}
		}

		public bool IsEmpty
		{
			get
			{
				return dic.Count == 0;
			}
		}
		
		public void Add(K key, V value)
		{
			// A key already present keeps its old value, and no error is raised.
			if (dic.ContainsKey(key) == false)
			{
				dic.Add(key, value);
				isKeysModified = true;
				isValuesModified = true;
			}
		}

		public void Set(K key, V value)
		{
			V oldValue;
			// Overwrites an existing key or adds a new one; both caches are marked stale even when
			// only a value changed.
			if (dic.TryGetValue(key, out oldValue))
			{
				dic[key] = value;
			}
			else
			{
				dic.Add(key, value);
			}

			isKeysModified = true;
			isValuesModified = true;
		}

		public bool ContainsKey(K key)
		{
			return this.dic.ContainsKey(key);
		}

		public void Remove(K key)
		{
			// The caches are marked stale only when a key was actually removed.
			if (dic.Remove(key))
			{
				isKeysModified = true;
				isValuesModified = true;
			}
		}

		public void RemoveNulls()
		{
			// Copies every pair with a non-null key into a fresh T and swaps it in, instead of
			// removing entries during enumeration.
			T newDic = new T();

			foreach (KeyValuePair<K, V> pair in dic)
			{
				if (pair.Key != null)
				{
					newDic.Add(pair.Key, pair.Value);
				}
			}

			dic = newDic;
			isKeysModified = true;
			isValuesModified = true;
		}

		public void Clear()
		{
			this.dic.Clear();
			isKeysModified = true;
			isValuesModified = true;
		}
		#endregion
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class LpDictinary<K, V> : LpKeyValueCollection<Dictionary<K, V>, K, V>
	{
		public LpDictinary() : base()
		{
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class LpSortedList<K, V> : LpKeyValueCollection<SortedList<K, V>, K, V>
	{
		public LpSortedList() : base()
		{
		}
	}
}
