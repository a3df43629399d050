using UnityEngine;

namespace Prinelix
{
    // One member of a BoidFlock; the flock's cells sort boids by Position.x and Position.y.
    public class Boid
    {
        public Vector3 Position { get; set; }
    }
}
