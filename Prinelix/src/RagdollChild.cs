/*
 * Exposes a ragdoll bone's Rigidbody, Collider and owning InteractiveObject. RequireComponent
 * keeps both physics components on the object.
 */
using Prinelix;
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public class RagdollChild : MonoBehaviour
{
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Rigidbody _rigidbody;

    [SerializeField]
    private InteractiveObject _interactiveObject;

    private Collider _collider;

    public Rigidbody Rigidbody { get { return _rigidbody; } }

    public InteractiveObject InteractiveObject { get { return _interactiveObject; } }

    public Collider Collider { get {
            // The collider is fetched on first access and cached for later calls.
            if (!_collider) _collider = GetComponent<Collider>();
            return _collider;
        } }
}
