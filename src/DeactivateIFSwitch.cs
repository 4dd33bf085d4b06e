using UnityEngine;

public class DeactivateIFSwitch : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        #if UNITY_SWITCH
        gameObject.SetActive(false);
        #endif
    }
}
