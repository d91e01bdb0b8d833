using UnityEngine;

public class StatCard_Skin : StatCard_Base
{
    /// <summary>
    /// Not buyable, and the first one is active by default.
    /// </summary>
    public bool AmDefault; // Not buyable, and first one is active by default.
    public bool CanBuy = true; // Can be purchased.
    public int Cost; // If buyable, how much does it cost to buy?
    public Sprite MenuIcon;
    public Color MenuColor = new Color(1, 0.9f, 0.8f);

    [Header("ALT-PARTS (If buyable, one per type, MAX!)")]
    [Space(20)]
    public Part_BodyPart[] AltModels; // Normally nothing. If empty, just leave it. 

    [Header("ALT-MATERIALS (NOTE: Will use 0_Default if empty!)")]
    [Space(10)]
    public StatCard_Character.MaterialSwaps[] AltMaterials; // If empty, doesn't change.
}
