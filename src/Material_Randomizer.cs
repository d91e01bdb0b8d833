/*
 * On Awake, picks a random material set and assigns its whole array to each listed renderer and
 * its first material to each listed projector. Nothing is cloned, so the set's assets are used
 * directly.
 */
using UnityEngine;

public class Material_Randomizer : MonoBehaviour 
{
	[System.Serializable]
	public class MaterialSet
	{
		public Material[] swapMaterials = new Material[0];
	}

	public MaterialSet[] RandomizedMaterials = new MaterialSet[0];
	public Renderer[] AffectedRenderers = new Renderer[0];
	public Projector[] AffectedProjectors = new Projector[0];
    public bool MaterialsSharedByAllRenderers;

    /// <summary>
    /// -1 marks that no set has been chosen yet.
    /// </summary>
    private int setToUse = -1;

    void Awake()
    {
        ResetMe();
    }

    void ResetMe ()
	{
        
		for(int a = 0; a < AffectedRenderers.Length; a++)
        {
            CheckResetMaterial();
            AffectedRenderers[a].sharedMaterials = RandomizedMaterials[setToUse].swapMaterials;
        }

		for(int a = 0; a < AffectedProjectors.Length; a++)
		{
            CheckResetMaterial();
			AffectedProjectors[a].material = RandomizedMaterials[setToUse].swapMaterials[0];
        }
	}

    private void CheckResetMaterial()
    {
        // When materials are shared, one set is chosen once and reused for every renderer and
        // projector. Otherwise a new set is drawn for each one.
        if (!MaterialsSharedByAllRenderers || setToUse == -1)
            setToUse = PriteVan.randNum(0, RandomizedMaterials.Length - 1);
    }
}
