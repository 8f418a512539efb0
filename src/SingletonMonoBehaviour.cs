/*
 * Generic lazy lookup of the first active scene object of type T, kept in a static field, with an
 * error logged when none is found.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get
		{
			// シーン内にインスタンスが生成されていない場合はnullを返します
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));

				if (instance == null) {
					Debug.LogError(typeof(T) + "is nothing");
				}
			}
			
			return instance;
		}
	}
}
