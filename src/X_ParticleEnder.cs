using UnityEngine;

public class X_ParticleEnder : MonoBehaviour 
{
	[Header ("(in FixedUpdate frames)")]
	public int maxLifespan = 30;
	private int lifespan;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    void FixedUpdate()
    {
		lifespan ++;

		// The whole GameObject is destroyed. With maxLifespan 30, this happens on the 31st
		// FixedUpdate step.
		if (lifespan > maxLifespan)
		{
			Destroy(gameObject);
		}
    }

	public void Init(int inFrames)
	{
		maxLifespan = inFrames;
	}
}
