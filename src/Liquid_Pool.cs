/*
 * Puddle that tints its renderer and, each time a combatant leaves its trigger, passes footprints
 * to that combatant through BloodyFeet. It subtracts the count returned, and once the count
 * reaches exactly zero it removes its collider and itself.
 */
using UnityEngine;

public class Liquid_Pool : MonoBehaviour
{
    public bool paintFeet;
    public int totalPrints = 30;
    public int printTransfer = 8;
    public Color myColor = Color.red;
    public Renderer myRenderer;
    public Collider myCollider;
    public bool PuddleAdoptsColor = true;
    bool amInit;
    private void Start()
    {
        // Start applies the inspector values only when nothing has called Init earlier.
        if(!amInit) { Init(totalPrints, printTransfer, myColor); }
    }
    public void Init(int inPrints, int inTransfer, Color inColor)
    {
        totalPrints = inPrints; printTransfer = inTransfer; myColor = inColor;
        if (!myRenderer) myRenderer = GetComponent<Renderer>();
        if (!myCollider) myCollider = GetComponent<Collider>();
        // The colour goes in through a MaterialPropertyBlock on the first Init only, which leaves
        // the shared material unchanged. Later Init calls update myColor and the counts but not
        // the visible tint.
        if (!amInit && myRenderer)
        {
            MaterialPropertyBlock matBlock = new MaterialPropertyBlock();
            matBlock.SetColor("_Color", inColor);
            myRenderer.SetPropertyBlock(matBlock);
        }
        amInit = true;
    }
    void OnTriggerExit(Collider collider)
    {
        if (collider.tag != "Character" || !enabled) { return; }
        Target_Object stepper = collider.GetComponent<Target_Object>();
        if (!stepper.myType_Combatant) { return; }
        // Sends the remaining prints when fewer than printTransfer are left, and printTransfer
        // otherwise. With 5 left and a transfer of 8, it asks for 5 and subtracts whatever
        // BloodyFeet returns.
        totalPrints -= stepper.BloodyFeet(myColor, (totalPrints > 0 && totalPrints < printTransfer) ? totalPrints : printTransfer, paintFeet);
        // Only an exact zero ends the pool. A remainder that skips past zero keeps it active.
        if (totalPrints == 0) { EndMe(); }
    }
    /// <summary>
    /// Removes the collider and this component and marks the component disabled, so it no longer
    /// blocks or reacts to characters.
    /// </summary>
    void EndMe() { Destroy(myCollider); Destroy(this); enabled = false; }

}
