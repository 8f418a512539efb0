/*
 * Keeps per-prefab lists of inactive instances keyed by the prefab's instance ID. Awake fills them
 * from the inspector list, GetGameObject hands them out and ReleaseGameObject refills them. Each
 * instance is named with that ID as text, which is how a release finds its list again, so a pooled
 * object must keep that name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class InitPoolObjData {
	public GameObject prefab;
	public int poolNum;
}

public class ObjectPool : MonoBehaviour {
	public List<InitPoolObjData> initObjList = new List<InitPoolObjData> ();

	Dictionary<int, List<GameObject>> pooledGameObjects = new Dictionary< int, List<GameObject> >();

	static ObjectPool _instance;

	/// <summary>
	/// Creates a host object with a new pool when none has registered yet.
	/// </summary>
	public static ObjectPool instance {
		get {
			if( _instance == null) {
				_instance =  new GameObject ("ObjectPool").AddComponent<ObjectPool> ();
			}
			return _instance;
		}
	}

	void Awake() {
		if (_instance == null) {
			_instance = this;
		}

		for (int i = 0; i < initObjList.Count; i++) {
			var data = initObjList [i];
			CreateGameObjectPool (data.prefab, data.poolNum);
		}
	}

	void Update ()
	{
		
		// Forces a garbage collection on each frame whose count is a multiple of 20.
		if (Time.frameCount % 20 == 0) {
			System.GC.Collect ();
		}
	}

	void CreateGameObjectPool( GameObject prefab, int num ) {
		int key = prefab.GetInstanceID ();

		if (!pooledGameObjects.ContainsKey (key)) {
			pooledGameObjects.Add (key, new List<GameObject> ());
		}

		List<GameObject> pooledList = pooledGameObjects [key];
		string prefabName = prefab.GetInstanceID().ToString ();

		for( int i = 0; i < num ; i ++) {
			GameObject go = Instantiate (prefab);
			go.name = prefabName;
			go.SetActive (false);

			pooledList.Add (go);
		}
	}

	public GameObject GetGameObject( GameObject prefab, Vector2? position = null, Quaternion? rotation = null ) {
		// Access list of pooled objects for prefab.
		// This list will be created it hasn't been created before
		int key = prefab.GetInstanceID ();

		if (!pooledGameObjects.ContainsKey (key)) {
			pooledGameObjects.Add (key, new List<GameObject> ());
		}

		List<GameObject> pooledList = pooledGameObjects [key];
		GameObject go = null;

		// With an empty list a fresh instance is made instead; it joins the list only when
		// released, so the pool grows on demand.
		if (pooledList.Count == 0) {
			if (position.HasValue) {
				if (!rotation.HasValue) {
					rotation = Quaternion.identity;
				}
				// Identity rotation is filled in only on this path; here and below the Vector2
				// position is widened with z of 0.
				go = Instantiate (prefab, position.Value, rotation.Value);
			} else {
				go = Instantiate (prefab);
			}
			go.name = prefab.GetInstanceID ().ToString ();
			return go;
		}

		// Taking from the front while releases append at the back reuses the longest-idle instance
		// first.
		go = pooledList[0];
		pooledList.RemoveAt(0);

		if (position.HasValue) {
			go.transform.position = position.Value;
		}
		if (rotation.HasValue) {
			go.transform.rotation = rotation.Value;
		}

		go.SetActive (true);

		return go;
	}

	public void ReleaseGameObject( GameObject go, float delay = 0.0f ) {

		if( delay == 0.0f ) {
			go.SetActive (false);
			pooledGameObjects[ int.Parse(go.name) ].Add (go);
			return;
		} 

		StartCoroutine (Delay (delay, () => {
			go.SetActive (false);
			pooledGameObjects[ int.Parse(go.name) ].Add (go);
		}));
	}
	
	IEnumerator Delay( float delay, System.Action callback ) {
		
		yield return new WaitForSeconds (delay);

		callback.Invoke ();
	}
}
