using UnityEngine;
using System.Collections.Generic;

public static class PoolManager
{
	//generic game component which would have a recognizable pool reference.
	public static GenericDictionary pools = new GenericDictionary();
	
	//non serializable since generics take a long time to serialize anyways,
	//and this is fast enough upon DontDestroyOnLoad() Awake() calls.
	public static Dictionary<System.Type,string> typeToPoolName = new Dictionary<System.Type, string>();

	//Transform parent container for all pools in GenericPool<T>, this is done
	//so that the regular scene view doesn't blow up from parenting a bunch of
	//"GameObject" objects underneath PoolManager itself.
	static Transform poolManagerTrans;
	static Transform pEffectTrans;
	
	//silently fails if pool is a duplicate to allow for sceneobjects to be persistent. Unless forcefully
	//specified to not fail silently.
	public static void CreatePool<T>(string prefabPath, int itemCount = 10, string poolName = "", bool silentlyFailDuplicate = true) where T : class
	{
		string tempName = string.Empty;

		if(poolName == string.Empty)
			tempName = prefabPath.Substring(prefabPath.LastIndexOf("/")+1).Replace(".prefab",string.Empty) + "Pool";
		else
			tempName = poolName;
		
		
		//exit out if pool already exists with the given name
		if(pools.ContainsKey(tempName))
		{
			if(!silentlyFailDuplicate)
				Debug.Log("Error, attempt to create duplicate pool: " + tempName);
			
			return;
		}
		
		//create transform parent container if it doesn't already exist
		if(poolManagerTrans == null)
		{
			poolManagerTrans = new GameObject("PoolManagerPools").transform;
			GameObject.DontDestroyOnLoad(poolManagerTrans.gameObject);
		}

		//NOTE TO SELF: This is hacky and anything but clean, even though effective.
		if(pEffectTrans == null)
		{
			pEffectTrans = new GameObject("ParticleEffectPools").transform;
			GameObject.DontDestroyOnLoad(pEffectTrans.gameObject);
		}

		//finally, create the pool instance
		pools.Add<GenericPool<T>>(tempName, new GenericPool<T>
		(
			prefabPath, 
			itemCount, 
			tempName, 
			true,
			typeof(T) == typeof(ParticleEffect) ? pEffectTrans : poolManagerTrans
		));
		
		// The most recently created pool of a type becomes that type's default for
		// GetPoolItem<T>().
		typeToPoolName[typeof(T)] = tempName;
	}

	public static T GetPoolItem<T>(string poolName) where T : class
	{
		if(!pools.ContainsKey(poolName))
		{
			// The name may be given without its "Pool" suffix.
			if(pools.ContainsKey(poolName + "Pool"))
				poolName = poolName + "Pool";
			else
			{
				Debug.Log("Error, pool doesn't exist: " + poolName);
				return null;
			}
		}
			
		return pools.GetValue<GenericPool<T>>(poolName).GetItem();
	}
	
	public static T GetPoolItem<T>() where T : class
	{
		// This throws if no pool of this type was ever created, instead of logging and returning
		// null.
		string tempName = typeToPoolName[typeof(T)];

		if(!pools.ContainsKey(tempName))
		{
			Debug.Log("Error, pool doesn't exist: " + tempName);
			return null;
		}
			
		return pools.GetValue<GenericPool<T>>(tempName).GetItem();
	}

}
