/*
 * Estimates sail thrust for display only: on each gizmo draw it scores the bow heading and sail
 * angle against a fixed wind along -X, keeps the terms in public fields for the inspector, and
 * draws sail, wind, thrust and bow lines.
 */
using UnityEngine;

public class SailTest : MonoBehaviour
{
    public Transform Sail;
    public Transform Rudder;
    public float bowDir;
    public float headWind;
    public float keelDir;
    public float sailDir;
    public float sailDotWind;
    public float directionalFactor;
    [Header("Force")]
    public float Force;


    void OnDrawGizmos()
    {
        Vector3 windForward = Vector3.left;
        if (Rudder == null) return;

        bowDir = Vector3.Dot(transform.forward, windForward);
        // Maps bowDir from -1..1 to 0..1: 1 with the bow along windForward, 0.5 across it and 0
        // against it.
        headWind = Mathf.Clamp01(bowDir * 0.5f + 0.5f);

        keelDir = Mathf.Abs(bowDir);
        keelDir += 1f - Mathf.Abs(Vector3.Dot(Sail.forward, transform.forward));
        keelDir = Mathf.Clamp01(keelDir);

        // 0 with the sail parallel to the wind line, 1 with it across.
        sailDir = 1f - Mathf.Abs(Vector3.Dot(Sail.forward, windForward));
        sailDotWind = Mathf.Clamp01(-Vector3.Dot(Sail.forward, windForward));
        directionalFactor = Mathf.Lerp(sailDotWind, 1f, Mathf.Clamp01(bowDir));

        sailDir *= directionalFactor;
        float dir = keelDir * sailDir * headWind;
        float rudderAngle = Rudder.localEulerAngles.y * Mathf.Deg2Rad;
        // Bow direction turned by the rudder's local yaw: 0° keeps transform.forward and 90° gives
        // -transform.right.
        Vector3 forward = transform.forward * Mathf.Cos(rudderAngle) - transform.right * Mathf.Sin(rudderAngle);

        float force = 30f * dir;
        force *= 5;
        // dir is scaled by 150 and then capped, so any dir of 0.2 or more gives the full 30; a dir
        // of 0.1 gives 15.
        force = Mathf.Clamp(force, 0, 30f);
        var v = forward * force;
        Force = v.magnitude;
        Vector3 final = forward * force;


        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + Sail.forward);
        Gizmos.DrawWireSphere(transform.position + Sail.forward, 0.2f);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + windForward);
        Gizmos.DrawWireSphere(transform.position + windForward, 0.2f);

        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + final);
        Gizmos.DrawWireSphere(transform.position + final, 0.1f);

        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward);
        Gizmos.DrawWireSphere(transform.position + transform.forward, 0.2f);

        Gizmos.color = Color.white;

    }
}
