	/*
	 * Keeps named pools of prefab copies made up front and hands out inactive ones by name. Awake
	 * makes the first ObjectPool the shared Instance and builds the name lookup after each Pool
	 * fills itself. Instantiate then places the object it gets back and sets whether it is active.
	 * A pool grows by one object whenever none is inactive.
	 */
	using System.Collections.Generic;
	using UnityEngine;

	public class ObjectPool : MonoBehaviour
	{
		[SerializeField]
		private List<Pool> pools;
		public Dictionary<string, Pool> staticPool;
		public static ObjectPool Instance;

		private void Awake ()
		{
			// A later copy destroys its own GameObject and returns before building pools, so only
			// Instance's pools exist.
			if( Instance ) 
			{
				Destroy( this.gameObject );
				return;
			} else {
				Instance = this;
			}
			staticPool = new Dictionary<string, Pool>( pools.Count );
			for( int i = 0; i < pools.Count; i++ )
			{
				pools[i].Init();
				// Dictionary.Add throws if two pools share a name.
				staticPool.Add( pools[i].name, pools[i] );
			}
		}

		public GameObject Instantiate ( string poolName, bool active = true )
		{
			return Instantiate( poolName, Vector3.zero, Quaternion.identity, active );
		}

		public GameObject Instantiate ( string poolName, Vector3 position, bool active = true )
		{
			return Instantiate( poolName, position, Quaternion.identity, active );
		}

		public GameObject Instantiate ( string poolName, Vector3 position, Quaternion rotation, bool active = true )
		{
			// An unknown name logs an error and returns null, so callers must check the result.
			if( staticPool.ContainsKey( poolName ) == false ) 
			{
				Debug.LogErrorFormat( "The pool with name {0} does not exist!", poolName );
				return null;
			}
			GameObject obj = staticPool[poolName].GetNextObject();
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive( active );
			return obj;
		}

		[System.Serializable]
		public class Pool
		{
			[SerializeField]
			public string name;
			[SerializeField]
			public int size;
			[SerializeField]
			public GameObject prefab;
			List<GameObject> objects;

			public void Init ()
			{
				this.objects = new List<GameObject>( this.size );
				// Each Init makes a holder object named after the pool, and its copies are
				// parented under it.
				GameObject newPool = new GameObject( "Pool [" + this.name + "]" );
				for( int i = 0; i < this.size; i++ )
				{
					GameObject obj = Instantiate( this.prefab );
					obj.SetActive( false );
					obj.transform.SetParent( newPool.transform );
					this.objects.Add( obj );
				}
			}

			public GameObject GetNextObject ()
			{
				//Try to get next available object.
				for( int i = 0; i < this.objects.Count; i++ )
				{
					// An object counts as free while it is inactive. Handing it out does not mark
					// it used, so an object from Instantiate with active false can be returned
					// again.
					if( this.objects[i].activeInHierarchy == false ) 
					{
						return this.objects[i];
					}
				}

				Debug.LogWarning( "There is no objects in the pool! Expanding the pool!" );
				//Since can't find an available object, instantiate new one to increase the pool size.
				GameObject obj = Instantiate( this.prefab );
				this.objects.Add( obj );

				return obj;
			}
		}
	}
