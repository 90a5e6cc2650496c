/*
 * Holds local-space particle spawn points for a block and draws red wire spheres at them while
 * selected.
 */
using UnityEngine;

public class BlockData : MonoBehaviour
{
    public Vector3[] particlePoints;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

        for (int i = 0; i < particlePoints.Length; i++)
        {
            Gizmos.DrawWireSphere(transform.TransformPoint(particlePoints[i]), 0.1f);
        }
    }
}
