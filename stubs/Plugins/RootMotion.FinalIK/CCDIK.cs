// Stand-in for RootMotion.FinalIK: the CCD IK component and its solver settings, held as state (no
// bones are bent by the stand-in).
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class CCDIK : MonoBehaviour
    {
        public IKSolverCCD solver = new IKSolverCCD();
    }

    public class IKSolverCCD
    {
        public Transform target;
        public float IKPositionWeight = 1f;
    }
}
