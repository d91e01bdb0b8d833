/*
 * Pulses the local scale back and forth between two factors of the starting scale, easing toward
 * each in turn.
 */
using UnityEngine;

public class Deet_Scale : MonoBehaviour
{
	[Range(0, 2)]
	public float scale1 = 0.75f;
	[Range(0, 2)]
	public float scale2 = 1.25f;
	[Range(0, 100)]
	public float speed = 30;
	private Vector3 startScale;
	private int myDir = 1;

	void Start()
	{
		startScale = transform.localScale;
	}

	void Update()
	{
		Vector3 targetScale = startScale * ((myDir == 1) ? scale1 : scale2);
		transform.localScale = Vector3.Lerp(transform.localScale, targetScale, (speed / 100) * Game_Manager.timeScaled);
		// Lerp only approaches the target asymptotically, so the direction flips once the x axis
		// is within 0.001. Only x is checked.
		if (Mathf.Abs(targetScale.x - transform.localScale.x) < 0.001f)
		{
			myDir = 1 - myDir;
		}
	}
}
