using UnityEngine;

namespace Prinelix
{
    // Marks a Quaternion field that the inspector shows as Euler angles.
    public class EulerAnglesAttribute : PropertyAttribute
    {
    }
}
