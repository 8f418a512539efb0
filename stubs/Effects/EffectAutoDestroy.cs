// Stand-in for the self-destroying script of the effect asset packs (the effect prefabs and their art are absent):
// an effect object removes itself once its lifetime has passed, which is what DetailDialog's level-up waits for.
using UnityEngine;

public class EffectAutoDestroy : MonoBehaviour
{
	public float lifeTime = 1f;
	private float elapsed;

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed >= lifeTime) Destroy(gameObject);
	}
}
