/*
 * Loops forever, driving the material float _S by the animation curve over each durat-second
 * cycle, then restarting from the curve's start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestSc : MonoBehaviour {
	
	public AnimationCurve crv;
	public Material m;
	public float durat = 2.5f;

	// Use this for initialization
	void Start () {
		StartCoroutine (Cr ());
	}
		
	IEnumerator Cr(){
		while (true) {
			var timefloat = 0f;
			while (timefloat < durat) {
				timefloat += Time.deltaTime;
				float a = crv.Evaluate (timefloat / durat);
				m.SetFloat ("_S", a);
				yield return null;
			}
			timefloat = 0f;
		}
	}

}
