/*
 * Pans this transform in world space with the Horizontal and Vertical input axes and moves it
 * vertically with the scroll wheel.
 */
using UnityEngine;

public class ViewController : MonoBehaviour
{
    public float vspeed=1;
    public float hspeed;

    // Update is called once per frame
    void Update()
    {
        float v = Input.GetAxis("Vertical");
        float h = Input.GetAxis("Horizontal");
        float m = Input.GetAxis("Mouse ScrollWheel");
        transform.Translate(new Vector3(h*vspeed,m* hspeed,v*vspeed), Space.World);
    }
}
