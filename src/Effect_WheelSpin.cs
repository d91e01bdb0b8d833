/*
 * Rolls this transform around Axis in proportion to the distance it moved since last frame, signed
 * by whether that movement runs along or against LinkedAnimator's forward; without a
 * LinkedAnimator the component removes itself.
 */
using UnityEngine;

public class Effect_WheelSpin : MonoBehaviour{

	public Vector3 Axis = Vector3.forward;
	public Transform LinkedAnimator;
	private Vector3 lastPos;
	private float rotMag;

	private void Awake(){
		if (LinkedAnimator == null) {
			Destroy (this);
			enabled = false;
		}
		try {
			transform.localScale = transform.localScale;
		} catch {
			Destroy (this);
			enabled = false;
		}
	}
	private void Update(){
		if (lastPos - transform.position == Vector3.zero) {
			return;
		}
		// Moving 0.1 units straight along LinkedAnimator.forward gives 0.1 × -60 × 1 = -6 degrees;
		// moving backward gives +6.
		rotMag = (transform.position - lastPos).magnitude * -60;
		rotMag *= Vector3.Dot ((transform.position - lastPos).normalized, LinkedAnimator.forward);
		transform.Rotate (Axis, rotMag, Space.Self);
		lastPos = transform.position;
	}
}
