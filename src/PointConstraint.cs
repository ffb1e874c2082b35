using UnityEngine;

/// <summary>
/// Keeps this object on its target's position, after the target has moved each frame.
/// </summary>
public class PointConstraint : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target)
        {
            transform.position = target.position;
        }
    }
}
