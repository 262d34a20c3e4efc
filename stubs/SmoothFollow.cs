/*
 * Stand-in for Unity's standard SmoothFollow camera script: LateUpdate keeps the camera distance
 * behind its target and height above it, turning and rising with the given damping, looking at it.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10f, height = 5f, heightDamping = 2f, rotationDamping = 3f;

    void LateUpdate()
    {
        if (!target)
            return;
        float angle = Mathf.LerpAngle(transform.eulerAngles.y, target.eulerAngles.y, rotationDamping * Time.deltaTime);
        float y = Mathf.Lerp(transform.position.y, target.position.y + height, heightDamping * Time.deltaTime);
        Vector3 position = target.position - Quaternion.Euler(0, angle, 0) * Vector3.forward * distance;
        position.y = y;
        transform.position = position;
        transform.LookAt(target);
    }
}
