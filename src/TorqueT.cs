using UnityEngine;

public class TorqueT : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Applies a unit torque around world x on every frame P is held. It needs a Rigidbody on
		// this object.
		if (Input.GetKey (KeyCode.P)) {
			GetComponent<Rigidbody> ().AddTorque (Vector3.right, ForceMode.Force);
		}
	}
}
