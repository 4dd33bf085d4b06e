using System.Collections.Generic;
using UnityEngine;

public class Chain : MonoBehaviour {

	/// <summary>
	/// If bones are nested, list parents before children, so placing a parent does not move a child
	/// that is already placed.
	/// </summary>
	[SerializeField]public List<BoneLock> BoneLocksInOrder = new List<BoneLock>();			// spis je v poradi od hlavne k zaverecny casti


	/// <summary>
	/// Bone represents a bone in a skeleton,
	/// Representation is an object to which the bone will be looking to at the same transform.
	/// </summary>
	[System.Serializable]public class BoneLock{
		public Transform Bone;
		public Transform Representation;

		public BoneLock(Transform b, Transform re){
			Bone = b;
			Representation = re;
		}

	}
		
	/// <summary>
	/// World position and rotation are overwritten every frame, which replaces any other pose set
	/// for these bones earlier in the frame.
	/// </summary>
	void Update () {				// re-locks every tick to the representation
		foreach (BoneLock BL in BoneLocksInOrder) {
			BL.Bone.position = BL.Representation.position;
			BL.Bone.rotation = BL.Representation.rotation;
		}
	}

}
