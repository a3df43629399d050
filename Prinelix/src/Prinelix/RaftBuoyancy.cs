using UnityEngine;

namespace Prinelix
{
    // Marks one float of a raft; the raft's StructureBuoyancy lifts the raft at each float.
    public class RaftBuoyancy : MonoBehaviour
    {
    }
}
