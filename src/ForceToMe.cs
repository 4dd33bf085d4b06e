/*
 * While the left mouse button is held, pushes this body toward the main camera with a constant
 * force each physics step.
 */
using UnityEngine;

public class ForceToMe : MonoBehaviour {
	private Camera cam;
	private Rigidbody rb;
	public float force = 5f;

	void Awake () {
		cam = Camera.main;
		rb = GetComponent<Rigidbody> ();		// for this script
	}
	
	void FixedUpdate () {
		if (Input.GetMouseButton(0)) {
			rb.AddForce((cam.transform.position - transform.position).normalized * force);
		}
	}
}
