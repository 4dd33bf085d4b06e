using System.Collections.Generic;
using UnityEngine;

using BansheeGz.BGSpline.Curve;			// so, here I put the curve on an empty GameObject, as components again
using BansheeGz.BGSpline.Components;

public class MapBonesToCurve : MonoBehaviour {

	public BGCurve curve;					// or any other BGCp* component
	public List<GameObject> ListOfBones = new List<GameObject>();
	// ListOfBones.Count is the amount of cursors of BGCc component

	// Use this for initialization
	void Start () {
		// With no bones, only the math component is added.
		int length = ListOfBones.Count;

		// The components are added at runtime on every Start, one cursor, translate and rotate set
		// per bone.
		var curveMath = curve.gameObject.AddComponent<BGCcMath>();		// default cc, wrapper around BGCurve but it avoids de/serialisations of BGCurve on every transform change (for Editor performance reasons in case you put it into hierarchy)
		curveMath.Fields = BGCurveBaseMath.Fields.PositionAndTangent;				// for transform rotation try to think of it as incognito Vector3.forward [0,0,1]

		for (int i = 0; i < ListOfBones.Count; i++) {
			var cursor = curve.gameObject.AddComponent<BGCcCursor>();		// for each bone create cursor -> move on the curve
			// Spreads bones evenly from the curve start, so the last one stops short of the end.
			// Four bones give 0, 0.25, 0.5 and 0.75.
			cursor.DistanceRatio = (float)i / length;
			cursor.SetParent(curveMath);	// BGCcMath on the same object takes care of pickup from it
			var so = curve.gameObject.AddComponent<BGCcCursorObjectTranslate>();		// position
			so.ObjectToManipulate = ListOfBones[i].transform; 
			so.SetParent(cursor);
			var st = curve.gameObject.AddComponent<BGCcCursorObjectRotate>();		// orientation
			st.ObjectToManipulate = ListOfBones[i].transform;
			// The first bone has no parent bone to take up from, so it uses world up.
			if (i == 0) {																	// first bone is looking up
				st.UpMode = BGCcCursorObjectRotate.RotationUpEnum.WorldUp;				// orientation = vertical (up = up)
			}  else {																		// all other
				st.UpMode = BGCcCursorObjectRotate.RotationUpEnum.TargetParentUp;			// orientation = hooking ! parent bone is up to the child bone
			}
			st.OffsetAngle = Vector3.up * 90;												// bone up is a forward (tangent of Curve) vector to me
			st.SetParent(cursor);
		}
	}
}
