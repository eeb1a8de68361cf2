/*
 * Pools of rune visuals, one per RuneVisualTypes, built from the rune prefabs in Resources/runes
 * (runeBase, runeLine, runeBomb, runeSuper). LoadAllPrefabs loads the prefabs at start, PrepareAll
 * fills the base pool for a whole field, GetRuneOfType takes a rune (making one if the pool is empty),
 * a rune goes back with ReturnToPool, and ClearAll destroys every rune the pools made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Battle.Visual
{
    public sealed class RunesPool
    {
        const string PREFABS_PATH = "runes/rune";
        const int FIELD_CELLS = 49;

        static readonly Dictionary<RuneVisualTypes, RunesPool> pools = new Dictionary<RuneVisualTypes, RunesPool>();

        RuneVisual prefab;
        readonly Stack<RuneVisual> free = new Stack<RuneVisual>();
        readonly List<RuneVisual> all = new List<RuneVisual>();

        static RunesPool Pool(RuneVisualTypes type)
        {
            RunesPool pool;
            if (!pools.TryGetValue(type, out pool))
            {
                pool = new RunesPool();
                pools.Add(type, pool);
            }
            return pool;
        }

        public static void LoadAllPrefabs()
        {
            foreach (RuneVisualTypes type in Enum.GetValues(typeof(RuneVisualTypes)))
            {
                Pool(type).prefab = Resources.Load<RuneVisual>(PREFABS_PATH + type);
            }
        }

        public static void PrepareAll()
        {
            RunesPool pool = Pool(RuneVisualTypes.Base);
            while (pool.all.Count < FIELD_CELLS)
            {
                pool.AddRune();
            }
        }

        public static void ClearAll()
        {
            foreach (RunesPool pool in pools.Values)
            {
                foreach (RuneVisual rune in pool.all)
                {
                    if (rune != null)
                    {
                        Object.Destroy(rune.gameObject);
                    }
                }
                pool.all.Clear();
                pool.free.Clear();
            }
        }

        public static RuneVisual GetRuneOfType(RuneVisualTypes type)
        {
            RunesPool pool = Pool(type);
            if (pool.free.Count < 1)
            {
                pool.AddRune();
            }
            RuneVisual rune = pool.free.Pop();
            rune.TakeFromPool(pool);
            return rune;
        }

        public void ReturnToPool(RuneVisual rune)
        {
            free.Push(rune);
        }

        void AddRune()
        {
            RuneVisual rune = Object.Instantiate(prefab);
            rune.name = prefab.name;
            all.Add(rune);
            rune.TakeFromPool(this);
            rune.ReturnToPool();
        }
    }
}
