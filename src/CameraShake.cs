/*
 * Jitters the object after each frame's updates by adding a random offset inside a sphere of
 * radius SHAKE_INTENSITY and nudging each raw rotation component by up to a fifth of it; at 0.003
 * that is ±0.0006 per component.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {

    public float SHAKE_INTENSITY = 0.003f;

    void LateUpdate() {
        transform.localPosition += Random.insideUnitSphere * SHAKE_INTENSITY;
        transform.localRotation = new Quaternion(transform.localRotation.x + Random.Range(-SHAKE_INTENSITY,SHAKE_INTENSITY)*.2f, transform.localRotation.y + Random.Range(-SHAKE_INTENSITY,SHAKE_INTENSITY)*.2f, transform.localRotation.z + Random.Range(-SHAKE_INTENSITY,SHAKE_INTENSITY)*.2f, transform.localRotation.w + Random.Range(-SHAKE_INTENSITY,SHAKE_INTENSITY)*.2f);
    }
}
