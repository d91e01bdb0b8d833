/*
 * On Awake, destroys its object with the given probability, then always removes this component.
 */
using UnityEngine;
public class Object_Remover_Random : MonoBehaviour {

    [Range(0, 1)]
    [Header("Chance of Removal")]
    public float RandomChance = 0.5f;

    void Awake () {
        if(PriteVan.RandomChance(RandomChance)) Destroy(this.gameObject);
        Destroy(this);
    }

    void Update () {

    }
}
