/*
 * Card for a collectible item that maps its values onto StatCard_Collectible and resolves its
 * object from another collectible card or by loading a game asset by name.
 */
using System;
using UnityEngine;

[Serializable]
public class MadCard_Keycard : MadCard_ITEM
{
    public string CollectSound;

    #region Bottom
    public override StatCard_Base ReturnStatCard(string inName)
    {
        return StatCard_Base.ReturnCardByName<StatCard_Collectible>(inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Collectible);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Collectible, this);
    }

    public override void ApplyObjRef()
    {
        GameObject temp = this.BorrowRefFromOtherStatCard<StatCard_Collectible>(ObjRef);
        // A borrowed object that carries an Item_Main component is discarded, so only objects
        // without it are reused.
        if (temp && temp.GetComponent<Item_Main>())
            temp = null;
        // When nothing usable was borrowed, ObjRef is loaded through ConvertToGameAsset with
        // Storage_GameAssets.LoadGameObject; the previous ObjRef_REF is not kept as a fallback.
        ObjRef_REF = temp ?? Converter_SC.ConvertToGameAsset<GameObject>(ObjRef, null, Storage_GameAssets.LoadGameObject);
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Collectible>(Filename);

    public override StatCard_Base DefaultRoot => LibraryStorageList.Library.Default_Collectible;
    #endregion
}
