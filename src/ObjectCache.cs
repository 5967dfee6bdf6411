/*
 * Hands out pooled board objects by type and grows the pools, either on demand or in timed slices
 * across frames. Get and Return reach the scene's single cache through a static instance that Init
 * sets, and Init first adopts any objects already parented under the container. The coroutine path
 * raises each pool's Target and then calls LoadForSeconds once per frame, publishing a percentage
 * as it goes. SetCurrentLevelSequence raises targets and sets a dirty flag, which
 * DoIncrementalLoadForSeconds then works off in slices. Every creation goes through GrowPool,
 * which records the slowest single creation in maxLoadTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectCache : MonoBehaviour
{
	// when a level requests a bunch of a certain type of object, while it's loaded it will measure the time takes to load the greatest chunk
	// if a bunch of new objects takes up to some threshold of time, we can be confident that this one level that took that long is not actually 
	// struggling on performance, but simply at one point needed to load a bunch of objects.  Meaning we feel safe giving those objects a chance
	// to load (also, since there's a progress bar on the level showing the cache loading, the player will know it's doing something and not just frozen).
	// finally, we want to make sure that once the level is playable, any potential object loads we weren't able to complete are going to be handled ASAP
	static float maxLoadTime = 0;
	/// <summary>
	/// Exposes the longest real time, in seconds, that any single object creation has taken so far.
	/// </summary>
	public static float LoadTimeBuffer { get { return maxLoadTime; } }
	static void ObjectLoaded(float timeTaken)
	{
		// Keeps only the maximum: times of 0.02 then 0.05 then 0.01 leave 0.05.
		maxLoadTime =  Mathf.Max(maxLoadTime, timeTaken);
	}

	public static CellObject Get(CellObjectType type)
	{
		return Instance.GetItem(type);
	}

	public static void Return(CellObject obj)
	{
		// Uses the static field directly rather than the Instance property, so it relies on Awake
		// or an earlier Instance access having already set it.
		instance.ReturnItem(obj);
	}

	public MenuLevelSequences menuLevelSequences;

	static ObjectCache instance;

	public PooledItem[] cachedCellObjects;
	public bool hasPrecachedPool;
	
	CellObject GetTemplateForType(CellObjectType type)
	{
		return GetPooledItemOfType(type).template;
	}
	
	/// <summary>
	/// Linear search in array order; the first pool whose template has the type wins, and null
	/// comes back when none matches.
	/// </summary>
	PooledItem GetPooledItemOfType(CellObjectType type)
	{
		foreach (PooledItem pooledItem in cachedCellObjects)
		{
			if (pooledItem.template.type == type)
			{
				return pooledItem;
			}
		}
		
		return null;
	}
	
	public static ObjectCache Instance 
	{
		get 
		{
			// Lazily finds the scene's cache and runs Init on first access; Init also sets
			// initialised, so a later Awake on the same object skips Init.
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(ObjectCache)) as ObjectCache;
				instance.Init();
			}
			
			return instance;
		}
	}

	public GameObject _container;
	public GameObject container
	{
		get 
		{
			if (Debug.isDebugBuild && _container == null)
			{
				Debug.LogError("THE ObjectCacheContainer is NULL!");
			}
			return _container;
		}
	}

	/// <summary>
	/// Compares the number of objects created for each type, both free and handed out, against the
	/// level's needs, e.g. 10 created but 12 needed returns false.
	/// </summary>
	public bool CanAccomodateLevel(BoardData data)
	{
		List<ObjectCacheTargets> cellObjectCounts = data.GetCellObjectCounts();

		for (int i = 0; i < cellObjectCounts.Count; i++)
		{
			ObjectCacheTargets counts = cellObjectCounts[i];
			PooledItem pi = GetPooledItemOfType(counts.forType);
			if (pi.PoolSize < counts.count)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Creates the shortfall synchronously, e.g. 12 needed with 10 created runs GrowPool twice;
	/// when the pool is already big enough the loop runs zero times.
	/// </summary>
	public void AccomodateLevel(BoardData data)
	{
		List<ObjectCacheTargets> cellObjectCounts = data.GetCellObjectCounts();

		foreach (var targets in cellObjectCounts)
		{
			PooledItem pooledItem = GetPooledItemOfType(targets.forType);

			int toCreate = targets.count - pooledItem.PoolSize;
			for (int i = 0; i < toCreate; i++)
			{
				GrowPool(pooledItem);
			}
		}
	}

	public bool IsLoading()
	{
		return isCurrentlyLoading;
	}

	float loadingPercentComplete;
	public float GetPercentComplete()
	{
		return loadingPercentComplete;
	}

	/// <summary>
	/// Single point of creation: it times the instantiate on the real-time clock, adds the object
	/// to the free list and counts it in PoolSize.
	/// </summary>
	CellObject GrowPool(PooledItem pool)
	{
		float t = Time.realtimeSinceStartup;
		CellObject co = CreateNew(pool.template);
		pool.AddNew(co);
		ObjectLoaded(Time.realtimeSinceStartup - t);
		return co;
	}

	void CreateTypeInPool(CellObjectType type)
	{
		GrowPool(GetPooledItemOfType(type));
	}
		
	/// <summary>
	/// Targets only ever rise (see PooledItem.Target), and the returned total is the sum of Target
	/// minus PoolSize over the listed types.
	/// </summary>
	int UpdatePoolTargets(ObjectCacheTargets[] cacheTargets)
	{
		int numObjectsToLoad = 0;
		if (cacheTargets != null)
		{
			foreach (var target in cacheTargets)
			{
				PooledItem pool = GetPooledItemOfType(target.forType);
				pool.Target = target.count;
				numObjectsToLoad += (pool.Target - pool.PoolSize);
			}

			loadingIsDirty = numObjectsToLoad > 0;
		}
		return numObjectsToLoad;
	}

	public float loadDelay = 3f;
	public float secondsToSpendLoadingInOneFrame = 0.1f;
	IEnumerator LoadCacheTargetsCoroutine(ObjectCacheTargets[] cacheTargets)
	{
		isCurrentlyLoading = true;

		loadingPercentComplete = 0f;

		int totalObjectsToLoad = UpdatePoolTargets(cacheTargets);
		
		if (totalObjectsToLoad > 0)
		{
			// Yields one frame before the first slice, so the state set above is visible before
			// any creation work starts.
			yield return new WaitForEndOfFrame();

			int loaded = 0;

			while (loaded < totalObjectsToLoad)
			{
				int loadedInSlice = LoadForSeconds(secondsToSpendLoadingInOneFrame);
				loaded += loadedInSlice;

				// With 40 to load and 10 created in this slice, progress becomes 0.25.
				loadingPercentComplete = (float)loaded / totalObjectsToLoad;

				yield return new WaitForEndOfFrame();
				
				// Stops once a slice creates nothing, so the loop ends even when loaded has not
				// reached the total.
				if (loadedInSlice == 0) 
				{
					break;
				}
			}
		}
		
		loadingIsDirty = false;
		isCurrentlyLoading = false;
		
		loadingPercentComplete = 1f;
	}

	/// <summary>
	/// Fills pools in array order and checks the clock after each creation, so a call that has
	/// anything to create makes at least one object and can overrun the budget by one creation.
	/// </summary>
	public int LoadForSeconds(float secondsToSpendLoading)
	{
		float startTime = Time.realtimeSinceStartup;

		int numObjectsLoaded = 0;
		
		foreach (PooledItem pooledItem in cachedCellObjects)
		{
			while (pooledItem.PoolSize < pooledItem.Target)
			{
				GrowPool(pooledItem);

				numObjectsLoaded++;

				if (Time.realtimeSinceStartup - startTime > secondsToSpendLoading)
				{
					return numObjectsLoaded;
				}
			}
		}

		return numObjectsLoaded;
	}

	/// <summary>
	/// Meant to be called repeatedly; the dirty flag clears only after a call finds nothing left to
	/// create.
	/// </summary>
	public void DoIncrementalLoadForSeconds(float seconds)
	{
		if (loadingIsDirty)
		{
			int numObjects = LoadForSeconds(seconds);
			if (numObjects == 0)
			{
				loadingIsDirty = false;
			}
		}
	}
	
	/// <summary>
	/// Raises targets to the sequence's maximum settings without loading anything now; the work is
	/// left to DoIncrementalLoadForSeconds.
	/// </summary>
	public void SetCurrentLevelSequence(LevelSequence sequence)
	{
		if (sequence.maxCacheSettings != null)
		{
			UpdatePoolTargets(sequence.maxCacheSettings);
		}
	}

	public void BeginLoadingSequence()
	{
		LevelSequence nextLevel = menuLevelSequences.GetNextLevelSequence();
		if (nextLevel != null)
		{
			ObjectCacheTargets[] cacheTargets = menuLevelSequences.GetNextLevelSequence().minCacheSettings;
			StartCoroutine(LoadCacheTargetsCoroutine(cacheTargets));
		}
		else
		{
			Debug.LogError("Why is there no next level sequence? This is bad and we're unable to begin caching.");
		}
	}

	[System.Serializable]
	public class PooledItem : Pool
	{
		public string resourceName;
		public int poolSize;
		int totalItems;
		int targetPoolSize;
		[SerializeField]CellObject _template;

		List<CellObject> pool = new List<CellObject>();

		public void AddNew(CellObject co)
		{
			D.Assert(co.type == template.type, "Adding pool obj of wrong type");
			pool.Add(co);
			// totalItems grows only here; Remove and ReturnItem move objects without changing it,
			// so PoolSize counts objects in use as well as free ones.
			totalItems++;
		}

		public CellObject Remove()
		{
			int slot = pool.Count - 1;
			if (slot >= 0)
			{
				CellObject pooledObject = pool[slot];
				pool.RemoveAt(slot);
				return pooledObject;
			}
			return null;
		}

		public void ReturnItem(CellObject item)
		{
			pool.Add(item);
		}

		/// <summary>
		/// The setter never lowers the target: setting 3 when it is already 5 keeps 5.
		/// </summary>
		public int Target { get { return targetPoolSize; } set { targetPoolSize = Mathf.Max(targetPoolSize, value); } }
		public int PoolSize { get { return totalItems; } }
		public CellObject template { get { return _template; } }

	}

	public interface Pool
	{
		void AddNew(CellObject co);
		void ReturnItem(CellObject co);
		CellObject Remove();
	}

	private CellObject GetItem(CellObjectType type)
	{
		ValidatePool();


		PooledItem pooledItem = GetPooledItemOfType(type);

		D.Assert(pooledItem != null, "Couldn't find item of type ["+type+"] in the ObjectCache pool. Maybe it hasn't been added as a type to the Object Cache Prefab?");

		// Pops a free object; when the stack is empty, GrowPool pushes a fresh object, which the
		// second Remove then pops and returns.
		CellObject returnCo = pooledItem.Remove();

		if (returnCo == null)
		{
			GrowPool(pooledItem);
			
			return pooledItem.Remove();
		}
		else
		{
			return returnCo;
		}
	}

	private int GetItemCount(CellObjectType type)
	{
		return GetPooledItemOfType(type).PoolSize;
	}

	private CellObject CreateNew(CellObject template)
	{
		CellObject createdCO = Instantiate(template) as CellObject;
		createdCO.transform.parent = container.transform;
		createdCO.transform.localPosition = Vector3.zero;

		return createdCO;
	}

	/// <summary>
	/// Resets the object and parks it back under the container at local zero before pushing it onto
	/// its type's free stack.
	/// </summary>
	private void ReturnItem(CellObject obj)
	{
		obj.Reset();
		
		obj.transform.parent = ObjectCache.Instance.container.transform;
		obj.transform.localPosition = Vector3.zero;

		PooledItem pooledItem = GetPooledItemOfType (obj.type);
		pooledItem.ReturnItem (obj);
	}

	void Awake()
	{
		if (!initialised)
		{
			Init();
		}
		
		// Moves the container, and so every pooled child at local zero, far above the origin.
		container.transform.position = new Vector3(0f, 100000, 0f);
	}

	void PoolObjectsInCacheContainer()
	{
		// Objects already placed under the container at load time join their type's pool and count
		// towards PoolSize.
		CellObject[] cellObjects = container.GetComponentsInChildren<CellObject>();
		foreach(CellObject co in cellObjects)
		{
			Pool p = GetPooledItemOfType(co.type);
			p.AddNew(co);
		}
	}

	bool initialised;
	void Init()
	{
		PoolObjectsInCacheContainer();
		
		instance = this;
		initialised = true;
	}
	
	void ValidatePool()
	{

	}

	bool loadingIsDirty;
	bool isCurrentlyLoading;
}
