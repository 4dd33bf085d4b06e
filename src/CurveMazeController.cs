using System.Collections.Generic;
using UnityEngine;
using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;

public class CurveMazeController : MonoBehaviour {
	
	public GameObject ObjectToMove;
	public List<BGCurve> CurvesList = new List<BGCurve>();
	public AnimationCurve crv = AnimationCurve.Linear(0,0,1,1);
	public float ObjectSpeed = 1f;
	public float ObjectSpeedMaxDist = 1f;
	public float D = 1f;		// how much in direction of click
	public float WrongMoveOdchylka = 0.05f;

	// Update is called once per frame
	void Update () {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit)) {					// gathering C point
			Vector3 FINALCURSOR = hit.point;						// C [x, y, z]
			Vector3 FINALCURSORONSPLINE = PointNaKrive (FINALCURSOR);			// Cs location of 3D context menu cursor but on spline, not directly (projection)
			Vector3 CURRENTPOINT = ObjectToMove.transform.position;					// location of moving object

			Vector3 dirToObj = FINALCURSOR - CURRENTPOINT;			//	smer ke kurzoru
			Vector3 dirToObjN = dirToObj.normalized;
			Vector3 ADDPOINT = CURRENTPOINT + dirToObjN * D;
			Vector3 DIRECTOR;
			// The target is the cursor itself when it is closer than D, otherwise the point D
			// along the direction to it.
			if(Vector3.Distance(CURRENTPOINT,FINALCURSOR) < Vector3.Distance(CURRENTPOINT,ADDPOINT)){
				DIRECTOR = FINALCURSOR;
			} else {
				DIRECTOR = ADDPOINT;
			}
			Vector3 DIRECTORONSPLINE = PointNaKrive (DIRECTOR);		// director = F :  cil kam se dat kliknuto, rovnez projektovany na spline
			
			Vector3 DIRECTONSPLINEN;
			Vector3 dirToClick = DIRECTORONSPLINE - CURRENTPOINT;	// smer kterym se pohybuju
			DIRECTONSPLINEN = dirToClick.normalized;

			float A = Vector3.Distance(CURRENTPOINT,FINALCURSOR);	// vzdalenost kliknuto - objekt
			float B = Vector3.Distance(DIRECTORONSPLINE,CURRENTPOINT); 		// vzdalenost cil - objekt

			float SSS = A * B;
			// Speed drops as cursor distance times target distance grows. With ObjectSpeedMaxDist
			// 1, A 2 and B 0.5 the ratio is 1 and gives full speed. With A 4 and B 1 it is 0.25.
			float spdCalculations = crv.Evaluate(Mathf.Clamp01(ObjectSpeedMaxDist / SSS)) * ObjectSpeed;

			Vector3 NEWPOS = ObjectToMove.transform.position + DIRECTONSPLINEN * Time.deltaTime * spdCalculations;

			Vector3 NEPOSUNZPETNAKRIVKU = PointNaKrive (NEWPOS);
			float DISTZPETDOKDOSAH = Vector3.Distance (NEPOSUNZPETNAKRIVKU, NEWPOS);
			// A step that leaves the curves by WrongMoveOdchylka or more is replaced by a jump to
			// the projected target.
			if (DISTZPETDOKDOSAH >= WrongMoveOdchylka) {
				NEWPOS = DIRECTORONSPLINE;
			}			// bez tohoto rucniho zasahu to nedava spravny vysledek.

			ObjectToMove.transform.position = NEWPOS;
		}
	}
	/// <summary>
	/// Nearest point over all curves, and each curve needs a BGCcMath. On a tie the later curve
	/// wins. An empty list returns Vector3.zero.
	/// </summary>
	Vector3 PointNaKrive(Vector3 FINALCURSOR){			// nejblizsi bod na krivce
		float closestDistance = float.MaxValue;
		Vector3 finalPoint = Vector3.zero;

		foreach (BGCurve curva in CurvesList)
		{
			BGCcMath cml = curva.GetComponent<BGCcMath>();
			Vector3 nejblizsi = cml.CalcPositionByClosestPoint(FINALCURSOR, false, false);
			float distanceoffset = Vector3.Distance(nejblizsi, FINALCURSOR);
			if (distanceoffset <= closestDistance)					// jestlize je dalsi krivka jeste bliz
			{
				closestDistance = distanceoffset;
				finalPoint = nejblizsi;
			}
		}
		return finalPoint;
	}
}
