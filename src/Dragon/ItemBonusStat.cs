namespace Sellaren.Dragon
{
	/// <summary>
	/// Stats that items and status effects scale. CharacterStatus relies on the values running from
	/// 0 without gaps.
	/// </summary>
	public enum ItemBonusStat
	{
		AttackStrength,
		ComboDamage,
		ChargeAttackDamage,
		ChargeAttackTime,
		StatusEffectChance,
		MovementSpeed,
		DodgeSpeed,
		StrafeSpeed,
		DamageResistance
	}
}
