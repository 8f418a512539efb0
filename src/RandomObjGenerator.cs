/*
 * Spawns one randomly chosen prefab at Awake, optionally renaming it.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomObjGenerator : MonoBehaviour {
	public string instanceObjectName;
	
	public List<GameObject> prefabs = new List<GameObject>();
	
	void Awake() {
		int prefabCount = prefabs.Count;
		if( prefabCount == 0) {
			Debug.Log ("no prefab");
			return;
		}

		// The upper bound is exclusive, so with 3 prefabs the index is 0, 1 or 2.
		int randIndex = Random.Range( 0, prefabCount ) ;
		Debug.Log ("randIndex is " + randIndex);

		// A null entry spawns nothing.
		if ( prefabs [randIndex] != null) {

			GameObject go = Instantiate( prefabs[randIndex] );

			if( instanceObjectName != string.Empty ) {
				go.name = instanceObjectName;
			}
		}
	}
}
