/// <summary>
/// Weapon sounds, traits, parts, categories, addons and reload rules, each numbered from 0 by
/// position.
/// </summary>
public enum WeaponSounds
{
	Equip,
	Stow,
	Drop,
	Block,
	Hit,
	HitLight,
	Swing,
	SwingLight
}

/// <summary>
/// Values follow declaration order from 0, so inserting a trait shifts every later trait's value.
/// </summary>
public enum WeaponTraits
{
	TwoHands,
	ShowInOffHand,
	AmmoFromPool_REMOVED,
	RemoveOnEmpty,
	Shuriken,
	DisarmHit,
	MultiHitUNUSED,
	FastThrow,
	LeanBackHold,
	NoStow,
	NotAWeapon,
	CannotPickUp,
	AutoEmbed,
	ReturnThrown,
	Roped,
	TooHeftyToWield,
	ThrowOnly,
	SolidOnFloor,
	StableHold,
	RegenAmmo,
	NoUnequip,
	SpearThrow,
	NeverEmbed,
	OverheadCarry,
	NoPistolWhip,
	InstaExecute,
	DropOnRagdoll,
	DontShowAsPickup,
	DropOnAttack,
	HoldInOffHand,
	DecayOnFloor,
	NoRankUpgrade,
	NoBullets,
	GoreyKill,
	AmHuge,
	BreakOnDecay,
	NoImpactBounce,
	NoBladeLock,
	SidewaysThrow,
	ZeroGravityThrow,
	NoTeamDamage,
	MagicWand,
	NoCrit,
	BreakOnCollision,
	MindlessUsable,
	ThrowAllowed,
	ForceStowOnBack,
	Lootable,
	NoTinkerer,
	CountAllAmmoValues,
	SweepRagdolls,
	NoCasings,
	NoMagDrop
}

public enum WeaponParts
{
	Frame,
	Barrel,
	Stock,
	Magazine,
	Blade,
	Handle
}

/// <summary>
/// Pistol 0 through Wand 10; None sits at 100.
/// </summary>
public enum WeaponCategories
{
	Pistol,
	Revolver,
	SMG,
	Shotgun,
	Rifle,
	Heavy,
	Melee,
	Unarmed,
	Thrown,
	Shield,
	Wand,
	None = 100
}

/// <summary>
/// None is 0, so a default-initialized addon field reads as None.
/// </summary>
public enum WeaponAddons
{
	None,
	BarrelCap,
	Scope,
	RedDot,
	Core,
	Flashlight,
	Bayonet,
	Extension,
	Stock,
	Magazine,
	DONOTUSE2
}

/// <summary>
/// Default is 0 and the four wand rules 1 to 4; NoReload is 100.
/// </summary>
public enum ReloadRules
{
	Default,
	Wand_Health,
	Wand_Dizzy,
	Wand_Ragdoll,
	Wand_Bloodlust,
	NoReload = 100
}
