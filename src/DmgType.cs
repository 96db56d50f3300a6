/// <summary>
/// Damage categories a hit can carry, from default and explosion to melee.
/// </summary>
public enum DmgType
{
	Default,
	Explosion,
	SaftyZone,
	DeadZone,
	Critical,
	Debuff,
	Melee,
}
