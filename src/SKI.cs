using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class SKI : MonoBehaviour {
	public Transform CoM;
	private Rigidbody RB;

	// Use this for initialization
	void Awake () {
		RB = GetComponent<Rigidbody> ();
	}

	void Start(){
		if (CoM != null) {
			// centerOfMass is in local space, hence the conversion from the marker's world
			// position.
			RB.centerOfMass = transform.InverseTransformPoint (CoM.position);
		}
		// A single unit torque around local z, applied once at start.
		RB.AddRelativeTorque (0, 0, 1);
	}
	void Update(){
	}

	void OnDrawGizmos(){
		if (Application.isPlaying) {
			Gizmos.color = Color.cyan;
			Gizmos.DrawSphere (RB.worldCenterOfMass, 0.05f);		// ten omega se musi pocitat taky prenasobenim..
		}
	}

}
