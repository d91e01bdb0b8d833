/*
 * Card that instantiates its myRef prefab and then renames materials on the copy through Reskins.
 * GenerateRefObj_GameObject returns the raw instance. GenerateRefObj returns either the MadObj
 * conversion, when the instance carries the MadObj tag, or a MonoBehaviour picked by the
 * overridable ReturnRefObjComponent.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatCard_Entity : StatCard_Base
{
    public GameObject myRef;

    public List<Reskin> Reskins;
    [System.Serializable]
    public class Reskin
    {
        public string Old;
        public Material New;
    }

    public GameObject GenerateRefObj_GameObject(Vector3 inPos, Quaternion inRot, Transform inParent = null)
    {
        GameObject newObj = Object.Instantiate(myRef, inPos, inRot, inParent);
        ApplyReskin(newObj);
        return newObj;
    }

    public MonoBehaviour GenerateRefObj()
    {
        // Uses the origin and a default-constructed Quaternion with no parent.
        return GenerateRefObj(Vector3.zero, new Quaternion());
    }
    public MonoBehaviour GenerateRefObj(Vector3 inPos, Quaternion inRot)
    {
        var tempObj = GenerateRefObj_GameObject(inPos, inRot, null);
        if (tempObj.tag == Converter_MO.Tags.MadObj.ToString())
        return Converter_MO.ConvertMadObj_OnCreate( tempObj.GetComponent<MadObj>());

        return ReturnRefObjComponent(tempObj);
    }

    protected virtual MonoBehaviour ReturnRefObjComponent(GameObject inObj)
    {
        // GetComponent returns the first MonoBehaviour on the root object. Subclasses can override
        // this to return a specific type.
        return inObj.GetComponent<MonoBehaviour>();
    }
    public void ApplyReskin(GameObject inObj)
    {
        // Does nothing when there is nothing to swap or no object.
        if (Reskins == null || Reskins.Count == 0 || inObj == null)
            return;

        Renderer[] AllRenderers = inObj.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < AllRenderers.Length; i++)
        {
            foreach (var reskin in Reskins)
            {
                if (reskin.New != null)
                {
                    // sharedMaterials hands back a copy of the array, so the edited array must be
                    // assigned back below for the change to stick.
                    var newMats = AllRenderers[i].sharedMaterials;
                    for (int j = 0; j < newMats.Length; j++)
                    {
                        // Null material slots are skipped. Every slot whose name matches Old is
                        // replaced, including duplicates.
                        if (newMats[j] != null && reskin.Old == newMats[j].name)
                            newMats[j] = reskin.New;
                    }
                    AllRenderers[i].sharedMaterials = newMats;
                }

            }
        }
    }


}
