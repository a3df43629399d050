using System.Collections.Generic;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
    // Makes the flocks of its provider round this object, each flock's birds in a container of its
    // own (so live birds are not saved; a killed one moves to the save container). A BoidFlock over
    // the flock bounds finds each flying bird's neighbours, and a bird nearer to another than the
    // avoidance distance is steered off it.
    public class FlockController : MonoBehaviour
    {
        [SerializeField] private FlockProvider _flockProvider;
        [SerializeField] private FlockSettings _settings = new FlockSettings();

        private readonly List<FlockChild> _children = new List<FlockChild>();
        private BoidFlock _boidFlock;

        private void Start()
        {
            _boidFlock = new BoidFlock(_settings.BoundsRadius * 2f, _settings.SimulationCells);
            foreach (FlockData flock in _flockProvider.GetFlocks())
            {
                flock.Container = new GameObject(flock.Species + " Flock");
                flock.Container.transform.SetParent(transform, false);
                for (int i = 0; i < flock.Population; i++)
                {
                    Vector3 offset = Random.insideUnitSphere * _settings.BoundsRadius;
                    if (_settings.BoundsType == BoundsType.Circle)
                        offset.y = 0f;
                    FlockChild child = Instantiate(flock.Prefab, transform.position + offset, Quaternion.identity, flock.Container.transform);
                    flock.Children.Add(child);
                    _children.Add(child);
                    _boidFlock.Boids.Add(new Boid());
                }
            }
        }

        private void LateUpdate()
        {
            // The cells lie on the ground plane: a bird's x and z from the corner of the bounds
            // are its boid's x and y.
            Vector3 corner = transform.position - Vector3.one * _settings.BoundsRadius;
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                if (!_children[i])
                {
                    _children.RemoveAt(i);
                    _boidFlock.Boids.RemoveAt(i);
                    continue;
                }
                Vector3 position = _children[i].transform.position - corner;
                _boidFlock.Boids[i].Position = new Vector3(position.x, position.z, position.y);
            }
            _boidFlock.Rebuild();

            for (int i = 0; i < _children.Count; i++)
            {
                if (!Equals(FlockChildState.Flying, _children[i].CurrentState))
                    continue;
                Boid boid = _boidFlock.Boids[i];
                foreach (Boid other in _boidFlock.FindNeighborsNear(boid.Position.x, boid.Position.y, _settings.AvoidanceDistance))
                {
                    Vector3 away = boid.Position - other.Position;
                    if (other != boid && away.sqrMagnitude < _settings.AvoidanceDistance.Sqr())
                        _children[i].transform.position += new Vector3(away.x, away.z, away.y).normalized * _settings.MaxSteer * _settings.AvoidanceWeight;
                }
            }
        }
    }
}
