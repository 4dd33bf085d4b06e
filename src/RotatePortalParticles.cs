/*
 * Spins this object about a local axis at rotSpeed degrees per second, in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RotatePortalParticles : MonoBehaviour
{
    public Vector3 axis = Vector3.forward;
    public float rotSpeed = 45.0f;
    void Update()
    {
        transform.Rotate(axis, rotSpeed * Time.deltaTime, Space.Self);
    }
}
