/// <summary>
/// Markers at 100, 200 and 500 group qualities, so DamageMelee is 102.
/// </summary>
public enum ItemQualities
{
	_______DAMAGE______ = 100,
	DamageUnarmed,
	DamageMelee,
	_______AMMO______ = 200,
	AmmoBonus,
	MagBonus,
	AmmoPickup,
	_______MISC______ = 500
}
