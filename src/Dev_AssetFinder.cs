using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// Find and organize stuffs
/// </summary>
public class Dev_AssetFinder : MonoBehaviour
{
    [Space(10)]
    public List<string> InvalidNames = new List<string>();
    [Space(10)]
    public List<Object> ObjectsToScan = new List<Object>();
    [Header("   =================== ")]
    [Space(20)]
    public List<AnimationClip> Result_FoundClips = new List<AnimationClip>();
    public List<AnimationClip> Result_InvalidClips = new List<AnimationClip>();
    public List<Object> Result_InvalidSources = new List<Object>();

    public LibraryStorage SendResultsTo;

    public bool SortList;

    [ContextMenu("  X) Clear All Results")]
    public void ClearLists()
    {
        Result_FoundClips.Clear();
        Result_InvalidClips.Clear();
        Result_InvalidSources.Clear();
    }

    [ContextMenu(" 1) Scan Objects for AnimationClips")]
    public void ScanForAnimClips()
    {
    }

    [ContextMenu(" 2) Send AnimationClips to LibraryStorage")]
    public void SendClipsToStatCard()
    {
        SendResultsTo.Storage = new List<Object>(Result_FoundClips);
    }

    [ContextMenu(" X) Find Character Armor Values")]
    public void FindArmor()
    {
        string results = "";
        foreach(StatCard_Character characCard in StatCard_Base.ReturnAllCardsByType<StatCard_Character>())
        {
            results += "\n" + characCard.name + "   " + characCard.BaseArmor_Head + " / " + characCard.BaseArmor_Body + "   (" + characCard.Toughness + ")";
        }

        Debug.Log("   ==ALL CHARACTERS W/ ARMOR==\n" + results);
    }

    [ContextMenu(" X) Find DefaultGroup addons")]
    public void FindDefaultGroups()
    {
        Debug.Log("Checking...");
        List<WeaponCategories> cats = new List<WeaponCategories>();
        cats.Add(WeaponCategories.Pistol);
        cats.Add(WeaponCategories.Rifle);
        cats.Add(WeaponCategories.Revolver);
        cats.Add(WeaponCategories.SMG);
        cats.Add(WeaponCategories.Heavy);
        cats.Add(WeaponCategories.Shotgun);
        cats.Add(WeaponCategories.Wand);
        cats.Add(WeaponCategories.Thrown);

        foreach (WeaponCategories cat in cats)
        {
            foreach (StatCard_Base wep in Resources.LoadAll("Stats/Weapon/" + cat.ToString() + "/"))
            {
                if (typeof(StatCard_Ranged).IsAssignableFrom(wep.GetType()) && (wep as StatCard_Ranged).DefaultGroups.Count > 0)
                {
                    Debug.Log(wep.name + ": " + (wep as StatCard_Ranged).DefaultGroups.Count, wep);
                }
            }
        }
        Debug.Log("DONE");
    }
}
