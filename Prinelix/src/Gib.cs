/*
 * Scatters a set of debris bodies from this point on Start. It then fades them out through the
 * material's _Stippling value and destroys the object once fully faded. Reset rewinds position and
 * fade so the object can be reused.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Utilities;

public class Gib : MonoBehaviour
{
    [SerializeField] private float _explosionForce = 1.0f;

    [SerializeField]
    private Material _material;

    [SerializeField]
    private Rigidbody[] _gibs;

    private float _stipple = -0.5f;

    void Start()
    {
        foreach (var rb in _gibs)
        {
            rb.AddExplosionForce(_explosionForce, this.transform.position, 0.0f, 0.0f, ForceMode.VelocityChange);
        }
    }

    void Update()
    {
        _material.SetFloat("_Stippling", Mathf.Clamp01(_stipple));
        // The value starts at -0.5 and rises 0.2 per second. The clamped value stays at 0 for 2.5
        // seconds and reaches 1 after 7.5 seconds, when the object is destroyed.
        _stipple += Time.deltaTime * 0.2f;

        if (_stipple > 1.0f)
        {
            this.gameObject.Destroy();
        }
    }

    public void Reset()
    {
        foreach (var rb in _gibs)
        {
            rb.transform.localPosition = Vector3.zero;
        }

        this.transform.position = Vector3.zero;

        _stipple = -0.5f;
        _material.SetFloat("_Stippling", Mathf.Clamp01(_stipple));
    }
}
