/*
 * Base for MonoBehaviours that expose the most recently awakened instance as a static Instance,
 * cleared only when that same object is destroyed.
 */
using System;
using Elsarex.Framework;
using UnityEngine;

public abstract class SingletonMonoBehaviour<Type> : MonoCached where Type : class {

	protected SingletonMonoBehaviour() { }

	public static Type Instance
	{
		get;
		protected set;
	}

	protected override void Awake()
	{
		base.Awake();
		Instance = this as Type;
	}

    protected virtual void OnDestroy()
	{
		if(ReferenceEquals(Instance, this))
		{
			Instance = null;
		}
	}

}
