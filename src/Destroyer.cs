/*
 * Destroys every object entering this trigger unless it is tagged Player, Portal or Undestroyable.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.CompareTag("Player") && !col.CompareTag("Portal") && !col.CompareTag("Undestroyable"))
        {
            Destroy(col.gameObject);
        }
    }
}
