/*
 * Moves the left table UI between two parent transforms so that it is drawn on the chosen layer.
 * Each move puts it last among its new siblings.
 */
using UnityEngine;

public class TableUIOrderManager : MonoBehaviour
{
    // Optional: Reference to UI Parents in Canvas
    public Transform upParent;
    public Transform downParent;
    public GameObject leftTable;

    public void MoveLeftTableToUpParent()
    {
        if (leftTable != null && upParent != null)
        {
            // Passing false keeps the local position, rotation and scale, so the table keeps its
            // layout under the new parent.
            leftTable.transform.SetParent(upParent, false);
            // The last sibling is drawn on top of the other children of that parent.
            leftTable.transform.SetAsLastSibling();
        }
    }

    public void MoveLeftTableToDownParent()
    {
        if (leftTable != null && downParent != null)
        {
            leftTable.transform.SetParent(downParent, false);
            leftTable.transform.SetAsLastSibling();
        }
    }
}
