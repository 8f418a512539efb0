/*
 * Shows rarity on an item button by cloning an icon image under rarityNode.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollItemIconButton : SimpleCallbackButton
{
	public GameObject rarityNode;
	public GameObject rarityImageObj;

	public void SetRarity(int rarity)
	{
		// One icon fewer than the rarity: rarity 3 adds two copies, and rarity 1 or less adds
		// none. Each call adds more copies without removing earlier ones.
		int iconCount = rarity - 1;
		for (int i = 0; i < iconCount; ++i) {
			GameObject obj = Instantiate(rarityImageObj);
			obj.transform.SetParent(rarityNode.transform, false);
		}
	}
}
