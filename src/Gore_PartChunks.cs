/*
 * Spawns the gore left when a body part is severed. Debris chunks and gibs are pushed away with a
 * random impulse and torque, and they take on the hit part's material, with blood-tinted gore
 * slots. Stump meshes are bound to the victim's skeleton. Init, the static GenerateGore and the
 * six-argument GenerateMe all run the same sequence: replace the part renderer's material with the
 * result of ReturnMaterialCloned_NoCheck, initialise and launch each chunk and gib, rebind and
 * reparent each stump, then destroy the assembly. GenerateGore first creates and places its own
 * instance from a prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gore_PartChunks : MonoBehaviour
{
    /// <summary>
    /// Stump renderers that are moved out of the assembly onto the victim's skeleton, so they stay
    /// in the scene after the assembly object is destroyed.
    /// </summary>
    public List<SkinnedMeshRenderer> myStumps = new List<SkinnedMeshRenderer>();
    /// <summary>
    /// Chunks get InitDebris with the room before SetupDebris applies their forces and materials.
    /// </summary>
    public List<Debris_Main> allChunks = new List<Debris_Main>();
    /// <summary>
    /// Gibs get InitGibs with the blood colour, 10f and a Blunt_Mid hit sound before getting the
    /// same force and material setup as the chunks.
    /// </summary>
    public List<Splat_GibHit> allGibs = new List<Splat_GibHit>();
    /// <summary>
    /// Places the assembly on inParent with a uniform scale, so an inScale of 1.5 gives a
    /// localScale of (1.5, 1.5, 1.5).
    /// </summary>
    public void Init(Part_BodyPart inBodyPart, Transform inParent, Room_Main inRoom, Vector3 inDir, float inForce, Color inBlood, float inCenterMassWeighting, float inScale)
    {
        transform.position = inParent.position;
        transform.rotation = inParent.rotation;
        transform.localScale = (Vector3.one) * inScale;

        //---Grab renderer/material from what's being hit...
        Renderer rend = inBodyPart.GetComponent<Renderer>();
        // The returned material is written back onto the hit renderer. That makes matArray the
        // same instance the body part now uses, and it is the instance handed to every chunk, gib
        // and stump.
        rend.sharedMaterial = Effects_ObjectVisuals.ReturnMaterialCloned_NoCheck(rend.sharedMaterial);
        Material matArray = rend.sharedMaterial;
        //---Setup ragdolls from this...
        for (int i = 0; i < allChunks.Count; i++) { allChunks[i].InitDebris(inRoom); SetupDebris(allChunks[i], inDir, inForce, inBlood, inCenterMassWeighting, matArray); }
        //---Deploy gibs from this...
        for (int i = 0; i < allGibs.Count; i++) { allGibs[i].InitGibs(inRoom, inBlood, 10f, Audio_Manager.HitSounds.Blunt_Mid); SetupDebris(allGibs[i], inDir, inForce, inBlood, inCenterMassWeighting, matArray); }
        //---Deploy stumps from this...
        for (int i = 0; i < myStumps.Count; i++) {
            // Stumps skin to the first entry of mySMRs. A body part with an empty mySMRs throws
            // here.
            myStumps[i].rootBone = inBodyPart.mySMRs[0].rootBone;
            myStumps[i].bones = inBodyPart.mySMRs[0].bones;
            // Reparenting under the part's own parent, at the part's local position, puts the
            // stump where the part was and takes it out of the assembly's hierarchy before the
            // Destroy below.
            myStumps[i].transform.parent = inBodyPart.transform.parent;
            myStumps[i].transform.localPosition = inBodyPart.transform.localPosition;
            ApplyMaterialChanges(matArray, myStumps[i], inBlood);
        }

        //---Delete this gore assembly...
        Destroy(gameObject);
    }

    /// <summary>
    /// Static entry point: looks up the body part in the victim's slot table and takes the spawn
    /// pose from ReturnPartByType for the same slot.
    /// </summary>
    public static void GenerateGore(Gore_PartChunks inGorePrefab, Target_Object inVictim, ModelParts inPart, Vector3 inDir, float inForce, float inCenterMassWeighting, float inScale)
    {
        Part_BodyPart oldBodyPart = inVictim.myBodyPartsBySlot[inPart];
        Transform part = inVictim.ReturnPartByType(inPart).transform;
        bool destroyOldGore = true;
        //---Create new gore assembly...
        Gore_PartChunks newGore = Instantiate<Gore_PartChunks>(inGorePrefab);
        newGore.gameObject.SetActive(true);
        newGore.transform.position = part.position;
        newGore.transform.rotation = part.rotation;
        newGore.transform.localScale = (Vector3.one) * inScale;
        
        //---Grab renderer/material from what's being hit...
        Renderer rend = oldBodyPart.GetComponent<Renderer>();
        rend.sharedMaterial = Effects_ObjectVisuals.ReturnMaterialCloned_NoCheck(rend.sharedMaterial);
        Material matArray = rend.sharedMaterial;
        //---Setup ragdolls from this...
        for (int i = 0; i < newGore.allChunks.Count; i++) { newGore.allChunks[i].InitDebris(inVictim.myRoom); SetupDebris(newGore.allChunks[i], inDir, inForce, inVictim.MyBlood, inCenterMassWeighting, matArray); }
        //---Deploy gibs from this...
        for (int i = 0; i < newGore.allGibs.Count; i++) { newGore.allGibs[i].InitGibs(inVictim.myRoom, inVictim.MyBlood, 10f, Audio_Manager.HitSounds.Blunt_Mid); SetupDebris(newGore.allGibs[i], inDir, inForce, inVictim.MyBlood, inCenterMassWeighting, matArray); }
        //---Deploy stumps from this...
        for (int i = 0; i < newGore.myStumps.Count; i++)
        {
            newGore.myStumps[i].rootBone = oldBodyPart.mySMRs[0].rootBone;
            newGore.myStumps[i].bones = oldBodyPart.mySMRs[0].bones;
            newGore.myStumps[i].transform.parent = oldBodyPart.transform.parent;
            newGore.myStumps[i].transform.localPosition = oldBodyPart.transform.localPosition;
            ApplyMaterialChanges(matArray, newGore.myStumps[i], inVictim.MyBlood);
            // If a stump renderer sits on the assembly's own root object, reparenting it moved the
            // whole assembly onto the skeleton. In that case the instance is kept rather than
            // destroyed below.
            if(newGore.myStumps[i].gameObject == newGore.gameObject) { destroyOldGore = false; }
        }

        //---Delete this gore assembly...
        if(destroyOldGore) { Destroy(newGore.gameObject); }
    }

    public void GenerateMe(Part_BodyPart inBodyPart, Transform inParent, Room_Main inRoom, Vector3 inDir, float inForce, Color inBlood, float inCenterMassWeighting, float inScale)
    {}

    /// <summary>
    /// Same sequence as GenerateGore, run on an instance that already exists. It does not set this
    /// object's position, rotation or scale.
    /// </summary>
    public void GenerateMe(Target_Object inVictim, ModelParts inPart, Vector3 inDir, float inForce, float inCenterMassWeighting, float inScale)
    {
        Part_BodyPart bodyPart = inVictim.myBodyPartsBySlot[inPart];
        Transform part = inVictim.ReturnPartByType(inPart).transform;
        //---Grab renderer/material from what's being hit...
        Renderer rend = bodyPart.GetComponent<Renderer>();
        rend.sharedMaterial = Effects_ObjectVisuals.ReturnMaterialCloned_NoCheck(rend.sharedMaterial);
        Material matArray = rend.sharedMaterial;
        //---Setup ragdolls from this...
        for (int i = 0; i < allChunks.Count; i++) { allChunks[i].InitDebris(inVictim.myRoom); SetupDebris(allChunks[i], inDir, inForce, inVictim.MyBlood, inCenterMassWeighting, matArray); }
        //---Deploy gibs from this...
        for (int i = 0; i < allGibs.Count; i++) { allGibs[i].InitGibs(inVictim.myRoom, inVictim.MyBlood, 10f, Audio_Manager.HitSounds.Blunt_Mid); SetupDebris(allGibs[i], inDir, inForce, inVictim.MyBlood, inCenterMassWeighting, matArray); }
        //---Deploy stumps from this...
        for (int i = 0; i < myStumps.Count; i++)
        {
            myStumps[i].rootBone = bodyPart.mySMRs[0].rootBone;
            myStumps[i].bones = bodyPart.mySMRs[0].bones;
            myStumps[i].transform.parent = bodyPart.transform.parent;
            myStumps[i].transform.localPosition = bodyPart.transform.localPosition;
            ApplyMaterialChanges(matArray, myStumps[i], inVictim.MyBlood);
        }

        //---Delete this gore assembly...
        Destroy(gameObject);
    }

    /// <summary>
    /// Launch direction: the world-space centre-of-mass offset, raised by inCenterMassWeighting, is
    /// the target that inDir moves toward, by at most that weighting. For example, inDir (1,0,0),
    /// centre of mass at the origin and a weighting of 0.5 give a target of (0,0.5,0) and a
    /// direction of about (0.55,0.22,0).
    /// </summary>
    static void SetupDebris(Debris_Main inDebris, Vector3 inDir, float inForce, Color inBlood, float inCenterMassWeighting, Material defaultMat)
    {
        //---Setup debris with forces just like the gibs...
        Vector3 centerMass = inDebris.myTransform.TransformDirection(inDebris.myRigidbody.centerOfMass) + Vector3.up * inCenterMassWeighting;
        // The direction is then scaled by PriteVan.randNum called with 0.75*inForce and inForce,
        // which is 7.5 and 10 for an inForce of 10.
        Vector3 totalForce = Vector3.MoveTowards(inDir, centerMass, inCenterMassWeighting) * PriteVan.randNum((inForce*0.75f), inForce);
        inDebris.myRigidbody.AddForce(totalForce, ForceMode.Impulse);
        // Spin comes from PriteVan.randVect called with three times the force, so 30 for an
        // inForce of 10.
        inDebris.myRigidbody.AddTorque(PriteVan.randVect(inForce * 3), ForceMode.Impulse);
        ApplyMaterialChanges(defaultMat, inDebris.GetComponent<Renderer>(), inBlood);
    }
    /// <summary>
    /// Rebuilds the renderer's material list slot by slot. Gore slots get their own coloured copy,
    /// and every other slot gets defaultMaterial.
    /// </summary>
    static void ApplyMaterialChanges(Material defaultMaterial, Renderer r, Color inBlood)
    {
        //---Update materials in renderer to a randomly colored blood material...
        Material[] tmpMaterials = r.sharedMaterials;
        for(int i = 0; i < tmpMaterials.Length; i++) {
            // The name is lowercased before the "gore" test, so "Gore" and "GORE" also match. A
            // null slot would throw here.
            if (tmpMaterials[i].name.ToLower().Contains("gore"))
            {
                tmpMaterials[i] = Effects_ObjectVisuals.ReturnMaterialCloned_NoCheck(tmpMaterials[i]);
                // Adds Color.white times a value from randNum(-35,35)/100 to the blood colour.
                // Alpha shifts too, so an offset of 0.2 on (0.5,0,0,1) gives (0.7,0.2,0.2,1.2).
                tmpMaterials[i].SetColor("_BloodColor", inBlood + Color.white * (PriteVan.randNum(-35f, 35f) / 100f));
            }
            else { tmpMaterials[i] = defaultMaterial; }
        }
        // The sharedMaterials getter returns a copy of the array, so the edits only reach the
        // renderer when the array is assigned back.
        r.sharedMaterials = tmpMaterials;
    }
}
