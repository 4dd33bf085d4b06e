/*
 * Toggles this object's active state whenever the configured key is pressed.
 */
using UnityEngine;

public class UIDeactivator : MonoBehaviour {

    [SerializeField] KeyCode key;

    void Update () {
        if( Input.GetKeyDown(key))
        {
            gameObject.SetActive( ! gameObject.activeSelf );
        }
    }
}
