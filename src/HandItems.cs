/// <summary>
/// Hand indices as used by myItemsHeld, heldHand and ReturnUsedWeapon: 0 is the main hand, 1 the
/// off hand.
/// </summary>
public static class HandItems
{
	public const int RightHand = 0;
	public const int LeftHand = 1;
}
