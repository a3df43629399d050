/*
 * An editor-time gizmo check for an oriented box built from this object's transform and its
 * BoxCollider size. Each gizmo pass draws green spheres at the box's eight corners. It also logs a
 * message when the oriented box of any nearby BoxCollider intersects it.
 */
using System.Linq;
using Prinelix;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BoundsTest : MonoBehaviour
{
    [SerializeField] private BoxCollider _collider;

    private Vector3[] _points = new Vector3[8];

    public Bounds bounds;

    void OnDrawGizmos()
    {
        // The box is rebuilt on every gizmo pass, so changes to the transform or the collider show
        // at once in edit mode.
        var oobb = new Prinelix.Crafting.OOBB(this.transform, _collider.size);

        float hw = oobb.Size.x / 2;
        float hd = oobb.Size.y / 2;
        float hh = oobb.Size.z / 2;

        // The corners are every sign combination of the three half sizes in local space.
        // TransformPoint below then applies position, rotation and scale to each one.
        _points[0] = new Vector3(hw, hd, hh);
        _points[1] = new Vector3(-hw, hd, hh);
        _points[2] = new Vector3(hw, -hd, hh);
        _points[3] = new Vector3(-hw, -hd, hh);

        _points[4] = new Vector3(hw, hd, -hh);
        _points[5] = new Vector3(-hw, hd, -hh);
        _points[6] = new Vector3(hw, -hd, -hh);
        _points[7] = new Vector3(-hw, -hd, -hh);

        Gizmos.color = Color.green;

        var worldPos = new Vector3[8];

        for (var i = 0; i < _points.Length; i++)
        {
            worldPos[i] = this.transform.TransformPoint(_points[i]);
        }

        foreach (var item in worldPos)
        {
            Gizmos.DrawSphere(item, 0.2f);
        }

        Gizmos.color = Color.white;

        Test(oobb);
        
    }

    public void Test(Prinelix.Crafting.OOBB oobb)
    {
        // The candidates are colliders within 3 units of the pivot, minus this object's own
        // collider and any collider that isn't a box.
        var colliders = Physics.OverlapSphere(this.transform.position, 3.0f)
            .Where(c => c != _collider && c is BoxCollider)
            .Cast<BoxCollider>();


        foreach (var item in colliders)
        {
            var oobb2 = new Prinelix.Crafting.OOBB(item.transform, item.size);

            if (oobb2.Intersects(oobb))
            {
                Debug.Log("INTERSECTING!!");
            }
        }
    }
}
