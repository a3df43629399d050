using UnityEngine;

namespace Prinelix
{
    // The log pieces a felled palm breaks into: TreeSegments[0] is the base, [1] and [2] trunk
    // pieces, TreeTopSegement the crown.
    public class TreeManager : Singleton<TreeManager>
    {
        public InteractiveObject_PALM_LOG[] TreeSegments = new InteractiveObject_PALM_LOG[3];
        public InteractiveObject_PALM_LOG TreeTopSegement;
    }
}
