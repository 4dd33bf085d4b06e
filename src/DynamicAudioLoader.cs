/*
 * At startup, searches one folder for two fixed WAV file names and streams each file found into
 * the linked audible object, one as its loop clip and one as its hit-limit clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicAudioLoader : MonoBehaviour {

	private static string loopName = "Test_L.wav";
	private static string hlName = "TestHL_S.wav";
	public FENTATRA.House.Core.Audio.AudibleObject ao;

	void Start () {
		string path = "./";
		// In the Editor the files are looked up in Assets, otherwise in the working directory.
		if (Application.isEditor) {
			path = "Assets/";
		}
		var FI = new System.IO.DirectoryInfo (path);
		var FIFILE = FI.GetFiles ();
		for (int i = 0; i < FIFILE.Length; i++) {
			if (FIFILE [i].Name == loopName) {
				StartCoroutine (load_L (FIFILE [i].FullName));
			}
			if (FIFILE [i].Name == hlName) {
				StartCoroutine (loadHL_S (FIFILE [i].FullName));
			}
		}
	}

	IEnumerator load_L(string file){
		WWW loader = new WWW ("file://" + file);
		AudioClip dynamicClip = loader.GetAudioClip (true, false, AudioType.WAV);
		// Yields one frame at a time until the clip reports Loaded before handing it over.
		while (dynamicClip.loadState != AudioDataLoadState.Loaded) {
			yield return null;
		}
		if (dynamicClip != null) {
			ao.ChangeLoopAudioClip(dynamicClip);
		}
	}

	IEnumerator loadHL_S(string file){
		WWW loader = new WWW ("file://" + file);
		AudioClip dynamicClip = loader.GetAudioClip (true, false, AudioType.WAV);
		while (dynamicClip.loadState != AudioDataLoadState.Loaded) {
			yield return null;
		}
		if (dynamicClip != null) {
			ao.ChangeHitLimitAudioClip(dynamicClip);
		}
	}
}
