/*
 * Marks where the next tower part attaches: the last child, also set in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TowerPart : MonoBehaviour
{
    public Transform StitchPoint { get; private set; }

    protected virtual void Awake()
    {
        StitchPoint = transform.GetChild(transform.childCount - 1);
    }
}
