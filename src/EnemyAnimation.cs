/*
 * Swaps an enemy's SpriteRenderer image between its starting sprite and two optional damage
 * sprites, storing the starting sprite in Start so SetDefaultSprite can restore it.
 */
using UnityEngine;

public class EnemyAnimation : MonoBehaviour
{
    public Sprite damageSprite;
    public Sprite damageSprite2;

    private Sprite defaultSprite;
    private SpriteRenderer spriteRenderer;

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        defaultSprite = spriteRenderer.sprite;
    }

    public void SetDamageSprite()
    {
        // An unassigned damage sprite leaves the current image unchanged.
        if (damageSprite != null)
        {
            spriteRenderer.sprite = damageSprite;
        }
    }

    public void SetDamageSprite2()
    {
        if (damageSprite2 != null)
        {
            spriteRenderer.sprite = damageSprite2;
        }
    }

    public void SetDefaultSprite()
    {
        spriteRenderer.sprite = defaultSprite;
    }
}
