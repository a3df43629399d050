/*
 * Simulates a hanging cable between two transforms as a chain of particles. Update pins the end
 * particles to CableStart and CableEnd, then advances the rest in fixed substeps. Each substep is
 * a Verlet step under gravity followed by distance constraints that hold neighbours one segment
 * length apart. LateUpdate copies the result into the LineRenderer. Start must run first, and
 * CableSegments must not change afterwards, because particle indexing relies on it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    public class VParticle
    {
        public Vector3 Position;
        /// <summary>
        /// Previous position; velocity is implied by Position minus OldPosition, so setting both to
        /// the same value stops the particle.
        /// </summary>
        public Vector3 OldPosition;
        /// <summary>
        /// Pinned particles, with Free false, are skipped by integration and never moved by
        /// constraints.
        /// </summary>
        public bool Free;

        public VParticle(Vector3 position)
        {
            this.Position = position;
            this.OldPosition = position;
        }
    }
    
    public class VerletLine : MonoBehaviour
    {
        public Transform CableStart;
        public Transform CableEnd;

        public float CableLength = 10.0f;
        public int CableSegments = 10;
        public int SolverIterations = 1;

        [SerializeField]
        private LineRenderer _lineRenderer = null;

        private readonly List<VParticle> _particles = new List<VParticle>();
        private float _timeRemainder;
        private float SubstepTime = 0.02f;

        private void Start()
        {
            var anchorDir = CableEnd.position - CableStart.position;
            _particles.Clear();

            int particleCount = CableSegments + 1;

            for (int i = 0; i < particleCount; i++)
            {
                // With 10 segments there are 11 particles placed at i/11 along the span; the last
                // one starts short of CableEnd and is moved onto it by the first Update.
                float d = (float)i / particleCount;
                Vector3 position = CableStart.transform.position + d * anchorDir;
                VParticle particle = new VParticle(position);
                particle.Free = i != 0 && i != particleCount - 1;
                _particles.Add(particle);
            }

            _lineRenderer.positionCount = _particles.Count;
        }

        private void Update()
        {
            VParticle start = _particles[0];
            // Setting OldPosition as well gives the pinned ends zero implied velocity.
            start.OldPosition = start.Position = CableStart.position;

            VParticle end = _particles[CableSegments];
            end.OldPosition = end.Position = CableEnd.position;

            Vector3 gravity = Physics.gravity;

            // Fixed-step accumulator: a 0.05 s frame with 0.02 s substeps runs two substeps and
            // carries 0.01 s into the next frame; the step is never below 0.005 s.
            float deltaTime = Mathf.Max(SubstepTime, 0.005f);
            
            _timeRemainder += Time.deltaTime;

            while (_timeRemainder > deltaTime)
            {
                PreformSubstep(deltaTime, gravity);
                _timeRemainder -= deltaTime;
            }
        }

        private void LateUpdate()
        {
            for (int i = 0; i < _particles.Count; i++)
            {
                VParticle particle = _particles[i];
                _lineRenderer.SetPosition(i, particle.Position);
            }
        }

        private void PreformSubstep(float substepTime, Vector3 gravity)
        {
            VerletIntegrate(substepTime, gravity);
            SolveConstraints();
        }

        private void VerletIntegrate(float substepTime, Vector3 gravity)
        {
            int particleCount = CableSegments + 1;

            float substepTimeSquared = substepTime * substepTime;

            for (int i = 0; i < particleCount; i++)
            {
                VParticle particle = _particles[i];

                if (particle.Free)
                {
                    Vector3 velocity = particle.Position - particle.OldPosition;
                    // Verlet step: the new position is the current one plus the last displacement
                    // plus dt squared times gravity; with dt 0.02 and g -9.81 that adds about
                    // -0.0039 in y per substep.
                    Vector3 acceleration = particle.Position + velocity + substepTimeSquared * gravity;

                    particle.OldPosition = particle.Position;
                    particle.Position = acceleration;
                }
            }
        }

        private void SolveConstraints()
        {
            // Rest length per segment, for example 10 / 10 = 1; more solver iterations pull the
            // chain closer to it.
            float distance = CableLength / CableSegments;

            for (int i = 0; i < SolverIterations; i++)
            {
                for (int j = 0; j < CableSegments; j++)
                {
                    VParticle particle0 = _particles[j];
                    VParticle particle1 = _particles[j + 1];

                    SolveDistanceConstraint(particle0, particle1, distance);
                }
            }
        }

        private void SolveDistanceConstraint(VParticle particleA, VParticle particleB, float distance)
        {
            Vector3 gap = particleB.Position - particleA.Position;
            float gapLength = gap.magnitude;
            // For example, a gap of 1.2 with rest length 1 gives 1/6, so two free particles each
            // move 1/12 of the gap, 0.1, toward each other, leaving 1.0. A compressed gap gives a
            // negative fraction and pushes them apart.
            float excessFraction = (gapLength - distance) / gapLength;

            if (particleA.Free && particleB.Free)
            {
                particleA.Position += excessFraction * 0.5f * gap;
                particleB.Position -= excessFraction * 0.5f * gap;
            }
            else if (particleA.Free)
            {
                // Against a pinned neighbour, the free particle takes the whole correction.
                particleA.Position += excessFraction * gap;
            }
            else if (particleB.Free)
            {
                particleB.Position -= excessFraction * gap;
            }
        }
    }
}
