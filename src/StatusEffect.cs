/// <summary>
/// Pairs an EffectData with the kind and id of its source.
/// </summary>
public class StatusEffect
{
	public FROM_TYPE fromType;
	public int id;

	public enum FROM_TYPE
	{
		SKILL,
		ARTIFACT,
		SERVANT,
		ITEM,
		DUNGEON,
		VIP,
		MONTH_BONUS,
		EVENT
	}

	public EffectData effectData;
}
