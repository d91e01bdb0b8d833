/*
 * Moves a pellet in a straight line along a random direction from PriteVan.randVect(-1,1). Start
 * divides Scatter by 10, so the default 0.8 moves 0.08 per unit of scaled time.
 */
using UnityEngine;

public class Effect_ShotgunPelletSeparator : MonoBehaviour 
{
    public float Scatter=0.8f;
    Vector3 myDir;
    float mySpeed;
    Vector3 myStart;

	void Start () 
    {
        myDir = PriteVan.randVect(-1,1);
        myStart = transform.position;
        Scatter/=10;
	}

	void Update () 
    {
        transform.position += myDir*Scatter*Game_Manager.timeScaled;
    }
}
