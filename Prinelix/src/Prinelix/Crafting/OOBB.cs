using UnityEngine;

namespace Prinelix.Crafting {
    /// <summary>
    /// Oriented box: a centre, unit axes taken from a Transform, and full extents Size along Right,
    /// Up and Forward (x, y, z).
    /// </summary>
    public struct OOBB {
        public readonly Vector3 Center;
        public readonly Vector3 Forward;
        public readonly Vector3 Right;
        public readonly Vector3 Up;
        public readonly Vector3 Size;

        /// <summary>
        /// Axes are copied once, and Transform scale is not applied, so Size must be in world
        /// units.
        /// </summary>
        public OOBB(Transform transform, Vector3 size) {
            Center = transform.position;
            Forward = transform.forward;
            Right = transform.right;
            Up = transform.up;
            Size = size;
        }

        //Separating Axis Theorem
        public bool Intersects(OOBB oobb) {
            //Local Axes
            Vector3[] axes = new Vector3[] { Forward, Right, Up, oobb.Forward, oobb.Right, oobb.Up,
            //Cross Products
            Vector3.Cross(Forward, oobb.Forward).normalized, //A0 x B0 
            Vector3.Cross(Forward, oobb.Right).normalized, //A0 x B1
            Vector3.Cross(Forward, oobb.Up).normalized, //A0 x B2
            Vector3.Cross(Right, oobb.Forward).normalized, //A1 x B0
            Vector3.Cross(Right, oobb.Right).normalized, //A1 x B1
            Vector3.Cross(Right, oobb.Up).normalized, //A1 x B2
            Vector3.Cross(Up, oobb.Forward).normalized, //A2 x B0
            Vector3.Cross(Up, oobb.Right).normalized, //A2 x B1
            Vector3.Cross(Up, oobb.Up).normalized}; //A2 x B2
                                                    //Vector between centres
            Vector3 T = Center - oobb.Center;
            //Corners
            Vector3 UFR = 0.5f * (Right * Size.x + Up * Size.y + Forward * Size.z);
            // Half-diagonals to the corners. Size (2,4,6) gives half extents 1, 2 and 3 along
            // Right, Up and Forward.
            Vector3 UFL = 0.5f * (Right * Size.x + Up * Size.y - Forward * Size.z);
            Vector3 UBR = 0.5f * (Right * Size.x - Up * Size.y + Forward * Size.z);
            Vector3 UBL = 0.5f * (Right * Size.x - Up * Size.y - Forward * Size.z);

            // The same half-diagonals for the other box.
            Vector3 OUFR = 0.5f * (oobb.Right * oobb.Size.x + oobb.Up * oobb.Size.y + oobb.Forward * oobb.Size.z);
            Vector3 OUFL = 0.5f * (oobb.Right * oobb.Size.x + oobb.Up * oobb.Size.y - oobb.Forward * oobb.Size.z);
            Vector3 OUBR = 0.5f * (oobb.Right * oobb.Size.x - oobb.Up * oobb.Size.y + oobb.Forward * oobb.Size.z);
            Vector3 OUBL = 0.5f * (oobb.Right * oobb.Size.x - oobb.Up * oobb.Size.y - oobb.Forward * oobb.Size.z);
            float R;
            float[] TxD = new float[2];
            float[] rA = new float[2];
            float[] rB = new float[2];
            float[] orA = new float[2];
            //for each of our 15 axes
            for (uint i = 0; i < 15; i++) {
                //if our Length is 0 i's an opposite and perfectly alligned plane 
                //therefor it's not the seperating axis.
                if (axes[i] == Vector3.zero) {//Fake axis created by cross product of identical vectors
                    // Parallel edges give a zero cross product, which stays zero when normalized,
                    // so that axis is skipped.
                    continue;
                }
                // R is the distance between centres projected on this axis.
                R = Vector3.Dot(T, axes[i]);
                //we set up the other end of the axis
                //Each range must be found so we can detect overlaps.
                //If one range is too far to the side we know for sure with this axis
                //by its self these OOBB's don't overlap.
                TxD[0] = Vector3.Dot(UFR, axes[i]);
                TxD[1] = Vector3.Dot(UFL, axes[i]);

                rA[0] = Vector3.Dot(OUFR, axes[i]);
                rA[1] = Vector3.Dot(OUFL, axes[i]);

                rB[0] = Vector3.Dot(UBR, axes[i]);
                rB[1] = Vector3.Dot(UBL, axes[i]);

                orA[0] = Vector3.Dot(OUBR, axes[i]);
                orA[1] = Vector3.Dot(OUBL, axes[i]);

                // The axis separates only when the centre gap exceeds the sum of each box's largest corner projection.
                // Any overlap moves on to the next axis.
                if (Mathf.Abs(R) > Mathf.Max(Mathf.Abs(TxD[0]), Mathf.Abs(TxD[1]), Mathf.Abs(rB[0]), Mathf.Abs(rB[1])) +
                    Mathf.Max(Mathf.Abs(rA[0]), Mathf.Abs(rA[1]), Mathf.Abs(orA[0]), Mathf.Abs(orA[1])))
                {
                    return false;
                }
            }

            // No separating axis among the 15, so the boxes overlap.
            return true;
        }
    }
}
