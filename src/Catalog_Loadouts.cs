/*
 * Holds serializable loadout data. ArmorList keeps candidate armor cards, and UniformWearable
 * picks one and generates the item. The uniform's color and alternate-index settings win when set;
 * otherwise card defaults or random picks are used.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ArmorList
{
	public List<StatCard_Armor> Armor = new List<StatCard_Armor>();

	public StatCard_Armor PickRandomArmor()
	{
		if (Armor.Count <= 0)
			return null;
		else
			return Armor.RandomElement();
	}
	
	public bool HaveArmorAtRandomIndex(out int outPickIndex)
	{
		// The index is -1 on an empty list; the result is also false when the chosen entry is
		// null.
		outPickIndex = Armor.Count > 0 ? PriteVan.randNum(0, Armor.Count - 1) : -1;
		return outPickIndex >= 0 && Armor[outPickIndex] != null;
	}
}

[System.Serializable]
public class MaterialSet{
	public Material[] Materials = new Material[0];
}

[System.Serializable]
public class UniformWearable
{
	public ArmorList ArmorPicks;
	
	public UnityEngine.Color Tint = new UnityEngine.Color(0,0,0,0);
	public UnityEngine.Color Tint2 = new UnityEngine.Color(0,0,0,0);
	public UnityEngine.Color Glass = new UnityEngine.Color(0,0,0,0);
	
	/// <summary>
	/// -1 means pick at random when the card has more than one set.
	/// </summary>
	public int AltMaterialIndex = -1;
	public int AltMeshIndex = -1;

	public StatCard_Armor GetArmor(int inIndex)
	{
		return ArmorPicks.Armor[inIndex];
	}
	public bool AmValid()
	{
		// Only the first entry is checked.
		return ArmorPicks.Armor.Count > 0 && ArmorPicks.Armor[0] != null;
	}
	public Item_Data_Armor GenerateUniform()
	{
		if (ArmorPicks.HaveArmorAtRandomIndex(out int index))
		{
			return GenerateUniform(index);
		}
		
		return null;
	}
	
	public Item_Data_Armor GenerateUniform(int inSlot)
	{
		// Any failure, such as a null card or an item that is not armor, yields null.
		try
		{
			Item_Data_Armor outArmor = ArmorPicks.Armor[inSlot].GenerateMe() as Item_Data_Armor;
			SetColor(Tint, outArmor.MyCard_Armor().Tint_Primary, ref outArmor.myTint);
			SetColor(Tint2, outArmor.MyCard_Armor().Tint_Secondary, ref outArmor.myTint2);
			SetColor(Glass, outArmor.MyCard_Armor().Tint_Glass, ref outArmor.myGlass);

			// E.g. AltMaterialIndex -1 with 3 material sets picks randNum(2); with one set, -1 is
			// kept.
			outArmor.altMatIndex = AltMaterialIndex == -1 && outArmor.MyCard_Armor().MaterialSets.Count > 1 ? PriteVan.randNum(outArmor.MyCard_Armor().MaterialSets.Count - 1) : AltMaterialIndex;
			outArmor.altMeshIndex = AltMeshIndex == -1 && outArmor.MyCard_Armor().MeshSets.Count > 1 ? PriteVan.randNum(outArmor.MyCard_Armor().MeshSets.Count - 1) : AltMeshIndex;
			return outArmor;
		}
		catch
		{
			return null;
		}
	}

	private static void SetColor(Color inUniformCol, List<Color> inDefaultCols, ref float[] alterValue)
	{
		// A uniform color with alpha above 0 wins, otherwise a random card default is used. If
		// none exists or the pick has alpha 0, alterValue is left unchanged; (1,0,0,1) becomes
		// {1,0,0,1}.
		Color pickMe = inUniformCol.a > 0 ? inUniformCol : inDefaultCols.Count > 0 ? inDefaultCols.RandomElement() : new Color(0, 0, 0, 0);
		if (pickMe.a > 0)
		{
			alterValue = new float[4] { pickMe.r, pickMe.g, pickMe.b, pickMe.a };
		}
	}
}
