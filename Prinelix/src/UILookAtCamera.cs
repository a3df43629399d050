/*
 * Turns this object about the vertical axis only, so that it faces the main camera each frame.
 */
using UnityEngine;

public class UILookAtCamera : MonoBehaviour
{
    void Update()
    {
        Vector3 reverseForward = Camera.main.transform.position - transform.position;
        reverseForward.x = 0;
        reverseForward.z = 0;

        // The look target is (camera x, own y, camera z), because subtracting the vertical-only
        // offset removes the height difference.
        transform.LookAt(Camera.main.transform.position - reverseForward);
    }
}
