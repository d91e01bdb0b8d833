/*
 * Armor item card with rating, traits, slot, colour palettes, style sets, executions and death
 * events. GenerateMe builds the item data through Catalog_Armor. Store generation then clears the
 * tints for tier 0 or below before pricing and registering the item. Static helpers turn palette
 * colours into RGBA float arrays and roll random glass tints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class StatCard_Armor : StatCard_Item
{
    [Header("\tARMOR VALUES")]
    [Space(10)]
    public Vector2 ArmorRating = new Vector2(0, 75);
    public List<ArmorTraits> Traits = new List<ArmorTraits>();
    public float Encumbrance;
    public Catalog_Armor.ArmorSlots Slot;
    public bool DisablePartOnEquip = false;

    [Space(10)]
    public List<ColorPair> Swatch_Pairs = new List<ColorPair>();
    public List<ColorSolo> Swatch_Solos = new List<ColorSolo>();
    [Space(5)]
    [FormerlySerializedAsAttribute("VariableTint")] public List<Color> Tint_Primary = new List<Color>();
    [FormerlySerializedAsAttribute("SecondaryTint")]
    public List<Color> Tint_Secondary = new List<Color>();
    [FormerlySerializedAsAttribute("VariableGlass")] public List<Color> Tint_Glass = new List<Color>();

    public List<MaterialSet> MaterialSets = new List<MaterialSet>();
    public List<Mesh> MeshSets = new List<Mesh>();

    [Space(10)]
    [Header("\tTYPE SPECIFIC")]
    [Space(10)]
    public DamageType AlternateDamage = DamageType.None;

    [Header("\tEXECUTIONS")]
    [Space(10)]
    public StatCard_Execution[] Executions = new StatCard_Execution[] { };

    [Header("\tUSER DEATH EFFECTS")]
    [Space(10)]
    public List<DeathEvents> DeathEvents;

    #region Generate
    protected override MonoBehaviour ReturnRefObjComponent(GameObject inObj)
    {
        // AddComponent attaches a new Item_Armor on every call rather than reusing an existing
        // one.
        return inObj.AddComponent<Item_Armor>();
    }

    public override Item_Data GenerateMe()
    {
        return Catalog_Armor.GenerateArmor(this);
    }
    public override Item_Data GenerateForStore(int inTier)
    {
        Item_Data_Armor nyu = GenerateMe() as Item_Data_Armor;

        // Tier 0 or below replaces both tints with zeroed four-float arrays and takes glass from
        // the first glass colour, or zeros if that palette is empty. Higher tiers keep the rolled
        // colours.
        if (inTier <= 0)
        {
            nyu.myTint = new float[4];
            nyu.myTint2 = new float[4];
            nyu.myGlass = Tint_Glass.Count > 0 ? ReturnColorAsArray(Tint_Glass[0]) : new float[4];
        }

        nyu.SetPrice();
        nyu.RegisterMe();
        return nyu;
    }

    public bool CanBeTinted()
    {
        return (Tint_Primary.Count + Tint_Secondary.Count + Tint_Glass.Count) > 0;
    }
    public bool CanBeStyled()
    {
        return (MaterialSets.Count + MeshSets.Count) > 0;
    }

    public float[] SelectTintColor()
    {

        return ReturnRandomColor(Tint_Primary);
    }
    public float[] SelectSecondaryColor()
    {
        return ReturnRandomColor(Tint_Secondary);
    }
    public float[] SelectGlassColor()
    {
        return ReturnRandomColor(Tint_Glass);
    }
    public static float[] ReturnRandomColor(List<Color> inList)
    {
        // A null or empty palette yields four zeros. Otherwise one random colour is split into r,
        // g, b and a.
        if (inList == null || inList.Count == 0) {return new float[4];}
        Color col = PriteVan.RandomElement(inList);
        return new float[] { col.r, col.g, col.b, col.a};
    }
    public static float[] GenerateRandomGlassColor(List<Color> inList)
    {
        if(inList == null || inList.Count == 0) {return new float[4];}
      
        // A non-empty palette is needed even to reach the procedural branch. Given one, 0.3 is the
        // chance passed to RandomChance for drawing from the palette, and otherwise a fresh tint
        // is generated.
        if(PriteVan.RandomChance(0.3f))
        {
            return ReturnRandomColor(inList);
        }
        else
        {
            return GenerateRandomGlassColor();
        }
    }
    public static float[] GenerateRandomGlassColor()
    {
        // One channel is drawn from 7.5 to 10, one from 0 to 10, and one is fixed at 0. They are
        // shuffled into r, g, b and divided by 10, with alpha 1. For example, 9 and 4 shuffled to
        // (0, 9, 4) give (0, 0.9, 0.4, 1).
        List<float> tints = new List<float>
        {
            PriteVan.randNum(7.5f, 10f),
            PriteVan.randNum(0f, 10f),
            0
        };   
        PriteVan.ShuffleList(tints);

        float[] finalTint = new float[] { tints[0]/10, tints[1]/10, tints[2]/10, 1f };
        
        return finalTint;
    }
    public static float[] ReturnColorAsArray(Color color)
    {
        return new float[] { color.r, color.g, color.b, color.a };
    }
    #endregion


}
