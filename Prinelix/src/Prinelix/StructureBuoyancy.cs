using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    // Buoyancy of a built raft: its float points are the raft's floats, which the raft adds and
    // removes as it is built; Resize() must follow every change of the list.
    public class StructureBuoyancy : Buoyancy
    {
        public List<RaftBuoyancy> RaftBuoyancys { get; set; } = new List<RaftBuoyancy>();

        protected override int FloatCount => RaftBuoyancys.Count;

        protected override Vector3 GetFloatPosition(int index)
        {
            // A float removed or destroyed before the next Resize() lifts at the raft's centre.
            RaftBuoyancy raftBuoyancy = index < RaftBuoyancys.Count ? RaftBuoyancys[index] : null;
            return raftBuoyancy ? raftBuoyancy.transform.position : transform.position;
        }
    }
}
