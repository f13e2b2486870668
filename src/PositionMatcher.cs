/*
 * Each frame copies the Target's world position onto this object, writing only when the target has
 * moved; a null Target leaves it in place.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PositionMatcher : MonoBehaviour
{
    [field: SerializeField] public Transform Target { get; set; }

    private Vector2 targetLastPos;
    private Vector2 targetPos;
    private void Update()

    {
        if ( Target == null )
            return;
        // Converting to Vector2 drops z, so the written position always has z = 0.
        targetPos = Target.position;
        if ( targetPos != targetLastPos )
        {
            transform.position = targetPos;
        }
        targetLastPos = targetPos;
    }
}
