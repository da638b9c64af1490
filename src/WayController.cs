/*
 * Fills the static waypoint array from this object's children, in hierarchy order, during Awake.
 */
using UnityEngine;

public class WayController : MonoBehaviour
{
    public static Transform[] positions;


    private void Awake()
    {
        positions = new Transform[transform.childCount];
        for (var i = 0; i < positions.Length; i++) {
            positions[i]=transform.GetChild(i);
        }
    }
}
