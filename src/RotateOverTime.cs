/*
 * Spins the object around its local Z axis at RotationSpeed degrees per second, scaled by frame
 * time so the speed does not depend on frame rate.
 */
using UnityEngine;

public class RotateOverTime : MonoBehaviour
{
    public float RotationSpeed = 90;

    void Update()
    {
        transform.Rotate(Vector3.forward * (RotationSpeed * Time.deltaTime));
    }
}
