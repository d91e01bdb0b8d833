/*
 * Destroys, through its TargetLink, any AttackableObject-tagged collider that enters its trigger
 * or collides with it; without a Rigidbody it deactivates itself and logs a warning.
 */
using UnityEngine;

public class Destructible_WreckerArea : MonoBehaviour
{
	private Rigidbody myRB;

	void Start()
	{
		myRB = GetComponent<Rigidbody>();
		if (!myRB)
		{
			gameObject.SetActive(false);
			Debug.LogWarning("<color=white>Wrecker Area needs a Rigidbody! </color>(otherwise it cannot catch non-RB decoration objects)");
		}
	}

	void OnTriggerEnter(Collider inColldier)
	{
		if (inColldier.tag != "AttackableObject")
			return;
		inColldier.GetComponent<TargetLink>().Destroy();
	}
	void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.tag != "AttackableObject")
			return;
		collision.collider.GetComponent<TargetLink>().Destroy();
	}
}
