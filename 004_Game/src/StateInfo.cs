/*
 * One row of StateManager's inspector table: a state and the Resources path of its prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class StateInfo
{
    [SerializeField]
    private StateManager.State state;

    [SerializeField]
    private string resourcesPath;

    public StateManager.State State
    {
        get { return state; }
    }

    public string ResourcesPath
    {
        get { return resourcesPath; }
    }
}
