/*
 * Keeps the most recently constructed instance in Instance, calling OnCreateNewSingleton with the
 * previous one first. Destroy clears Instance only when given the current instance.
 */
using System;
using UnityEngine;

public abstract class SingletonBehaviour<Type> where Type : class
{
    public SingletonBehaviour()
    {
        OnCreateNewSingleton(Instance);

        Instance = this as Type;
    }

    public static Type Instance { get; protected set; }

    public static void Destroy(Type instance)
    {
        if (instance == Instance)
            Instance = null;
    }

    protected virtual void OnCreateNewSingleton(Type oldInstance) { }
}
