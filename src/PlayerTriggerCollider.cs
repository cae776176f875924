/*
 * Holds the last overlapping object not on layer 12 and not tagged ally, neutral or Untagged, for
 * PlayerController to read; any trigger exit clears it.
 */
using UnityEngine;

public class PlayerTriggerCollider : MonoBehaviour
{
    public string coltag;
    public GameObject colobj;
    public float freezet, d;

    private void OnTriggerStay(Collider col)
    {
        if (col.gameObject != null && col.gameObject.layer != 12)
        {
            if (!col.CompareTag("ally") && !col.CompareTag("neutral") && !col.CompareTag("Untagged"))
            {
                colobj = col.gameObject;
                coltag = col.gameObject.tag;
            }
        }

    }
    private void OnTriggerExit(Collider col)
    {
        colobj = null;
        coltag = null;
    }
}
