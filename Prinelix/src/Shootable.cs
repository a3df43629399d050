/*
 * Exposes an inspector-assigned float event that projectiles invoke with their damage value when
 * they hit this object.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A concrete non-generic subclass lets Unity serialize the float event in the inspector.
/// </summary>
[System.Serializable]
public class FloatUnityEvent : UnityEvent<float>{ }

public class Shootable : MonoBehaviour
{
    [SerializeField]
    private FloatUnityEvent _onShot;

    public FloatUnityEvent OnShot
    {
        get
        {
            return _onShot;
        }
    }
}
