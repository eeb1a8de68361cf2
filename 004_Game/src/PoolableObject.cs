/*
 * Base for pooled objects keyed by prefab ID. The pool key is always the serialized prefabId, and
 * the setter discards writes. A RETURN_TO_POOL event calls the ReturnToPool hook, which does
 * nothing unless overridden.
 */
using UnityEngine;
using System;
using Elsarex.Framework;

public abstract class PoolableObject : PoolItemDictionary<String,PoolableObject>
{

	[HideInInspector]
	[SerializeField]
	private string prefabId= string.Empty;
	public string PrefabId{
		get{ return prefabId;}
	}


	#region PoolItemDictionary methods
	protected virtual void Awake()
	{
		// call base method
		base.Awake();
	}
	
	override public String Key{
		get{return prefabId;}
		protected set{}
	}
	
	virtual protected  void ReturnToPool()
	{
		
	}
	
	override protected void PoolEventInternal(PoolEvent poolEvent)
	{
		if(poolEvent == PoolEvent.RETURN_TO_POOL)
			ReturnToPool();
	}
	#endregion

}
