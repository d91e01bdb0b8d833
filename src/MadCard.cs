/*
 * Base record for mod cards read from JSON, driven through virtual hooks. PreInit replaces null
 * strings with empty ones and clears RegisterSuccess. StoreJSON keeps the raw text and overwrites
 * fields from it, SetParentCard links a parent, and PostInit replays the JSON chain from the
 * oldest parent before calling FormatFromLoad. On this base class the hooks do nothing or return
 * null or 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class MadCard
{
    public string Filename;
    public string Type;
    public string Root;

    public int Priority;

    public string Name;
    public string NameShort;
    public string Description;

    /// <summary>
    /// NonSerialized keeps these runtime links out of JsonUtility reads and writes.
    /// </summary>
    [System.NonSerialized]
    public string MyJSON;
    [System.NonSerialized]
    public MadCard ParentCard;
    [System.NonSerialized]
    public StatCard_Base OverrideCard;
    [System.NonSerialized]
    public ModItem SourceMod;

    public bool RegisterSuccess { get; set; }

    /// <summary>
    /// AmValidType returns false only for these five types; any other card type is valid.
    /// </summary>
    static List<System.Type> InvalidTypes = new List<System.Type>() {typeof (MadCard_ASSET),
                                                                     typeof (MadCard_ITEM),
                                                                     typeof (MadCard_ENTITY),
                                                                     typeof (MadCard_RANGEDCOLLECTION),
                                                                     typeof (MadCard_STAGE)};



    public void PreInit()
    {
        if (Filename == null)
            Filename = "";
        if (Root == null)
            Root = "";

        RegisterSuccess = false;
    }

    public virtual void FormatForSave()
    {
        // For example, a MadCard_Gang gets the Type "Gang".
        Type = this.GetType().ToString();
        Type = Type.Replace("MadCard_", "");

        if (Filename == null || Filename == "")
            GenerateFilename();
    }
    protected void GenerateFilename()
    {
        // For example, "MC_Gang_" followed by 8 random letters and digits.
        Filename = "MC_" + Type + "_" + TextFormatter.ReturnRandomLettersAndNumbers(8, 0.35f);
    }

    public MadCard StoreJSON(string inJsonObj)
    {
        MyJSON = inJsonObj;
        JsonUtility.FromJsonOverwrite(MyJSON, this);
        return this;
    }
    public void SetParentCard(MadCard inParent)
    {
        ParentCard = inParent;
    }

    public void PostInit()
    {
        UpdateJSONFromParents();
        FormatFromLoad();
    }

    public virtual void SetRootStatCard()
    {
    }
    protected virtual void UpdateJSONFromParents()
    {
        var Copies = new List<MadCard>(); // Parent cards from oldest to most recent
        Copies.Add(this);
        // For example, card C with parent B, whose parent is A, gives the list A, B, C. A's JSON
        // is applied first and C's last, so each child's fields win, while fields missing from a
        // child's JSON keep the parent's values.
        while (Copies[0].ParentCard != null)
            Copies.Insert(0, Copies[0].ParentCard);

        //Update JSON from the oldest to overwrite default values
        for (int i = 0; i < Copies.Count; i++)
            JsonUtility.FromJsonOverwrite(Copies[i].MyJSON, this);
    }
    public virtual void Apply_RootCardValues()
    {
    }
    protected virtual void FormatFromLoad()
    {

    }

    public virtual StatCard_Base ReturnStatCard(string inName)
    {
        return null;
    }
    public virtual int TypePriority()
    {
        return 0;
    }
    public string DisplayName => this.GetType().ToString().Replace("MadCard_", "");

    public static bool AmValidType(System.Type inType)
    {
        return !InvalidTypes.Contains(inType);
    }
    public virtual StatCard_Base DefaultRoot => null;
}
