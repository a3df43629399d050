/*
 * Keeps boids in a square grid of cells over the x and y of their positions, so a neighbour lookup
 * scans nearby cells instead of the whole flock. The constructor sizes the grid, Rebuild sorts
 * each boid in Boids into the cell holding its position, and FindNeighborsNear returns the boids
 * of every cell a range can reach. Cell contents go stale once boids move, so Rebuild has to run
 * before lookups that need current positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    [System.Serializable]
    public class FlockSettings
    {
        public const int MAX_FLOCK_COUNT = 100;

        [Range(1, MAX_FLOCK_COUNT)]
        public int FlockCount = 1;

        public float BoundsRadius = 1f;
        public BoundsType BoundsType = BoundsType.Sphere;

        public int SimulationCells = 1;
        public int SimulationTimestep = 10;

        public float MaxSpeed = 2f;
        public float MaxSteer = 0.03f;

        public float AvoidanceDistance = 0.2f;
        public float AllignmentDistance = 0.35f;
        public float CohesionDistance = 1f;
        
        [Range(0f, 1f)]
        public float AvoidanceWeight = 1f;
        [Range(0f, 1f)]
        public float AllignmentWeight = 0.5f;
        [Range(0f, 1f)]
        public float CohesionWeight = 0.1f;
        [Range(0f, 1f)]
        public float BoundsWeight = 1f;
    }

    public class BoidFlock
    {
        /// <summary>
        /// Boids is the live list itself, so callers add and remove boids through it, and Rebuild
        /// reads it.
        /// </summary>
        public IList<Boid> Boids => _boids;
        private readonly List<Boid> _boids = new List<Boid>();
        /// <summary>
        /// Reused result buffer for FindExtended: each search clears it, so a returned list is only
        /// valid until the next search.
        /// </summary>
        private readonly List<Boid> _tempCellBoids = new List<Boid>();

        private readonly int _cellCount;
        private readonly float _cellWidth;
        /// <summary>
        /// Flat array of cellCount by cellCount lists, indexed y * cellCount + x.
        /// </summary>
        private readonly List<Boid>[] _cells;

        public BoidFlock(float boundsSize, int cells)
        {
            _cellCount = cells;
            // The grid starts at zero on both axes; for example boundsSize 10 and 5 cells give a
            // width of 2, covering 0 to 10 on each axis.
            _cellWidth = boundsSize / _cellCount;
            _cells = new List<Boid>[_cellCount * _cellCount];

            for (int x = 0; x < _cellCount; x++)
            {
                for (int y = 0; y < _cellCount; y++)
                {
                    _cells[y * _cellCount + x] = new List<Boid>();
                }
            }
        }

        /// <summary>
        /// Positions outside the grid are clamped into the edge cells: with width 2 and 5 cells,
        /// (3.5, -1) gives x 1 and y -1 raised to 0, so cell index 1.
        /// </summary>
        private IList<Boid> FindCellContaining(float posX, float posY)
        {
            int x = Mathf.FloorToInt(posX / _cellWidth);
            int y = Mathf.FloorToInt(posY / _cellWidth);

            if (x < 0) x = 0;
            if (y < 0) y = 0;
            if (x >= _cellCount) x = _cellCount - 1;
            if (y >= _cellCount) y = _cellCount - 1;

            return _cells[y * _cellCount + x];
        }

        private IList<Boid> FindNeighbourCells(float posX, float posY)
        {
            return FindExtended(posX, posY, 1);
        }

        public IList<Boid> FindNeighborsNear(float posX, float posY, float influenceRange)
        {
            // There is no need to search outside of the cell we're in currently,
            // so we can return the cell that's being influenced
            if (influenceRange == 0f)
            {
                // This returns the grid's own cell list, not the buffer, so a caller that changes
                // it changes the grid.
                return FindCellContaining(posX, posY);
            }
            else if (influenceRange < _cellWidth)
            {
                // A range below one cell width searches the containing cell and its direct neighbours.
                return FindNeighbourCells(posX, posY);
            }

            // The range is rounded up to whole cells: range 5 with width 2 gives 3, a 7-by-7 block
            // around the containing cell.
            int index = Mathf.CeilToInt(influenceRange / _cellWidth);
            return FindExtended(posX, posY, index);
        }
        
        private IList<Boid> FindExtended(float posX, float posY, int index)
        {
            int x = Mathf.FloorToInt(posX / _cellWidth);
            int y = Mathf.FloorToInt(posY / _cellWidth);

            if (x < 0) x = 0;
            if (y < 0) y = 0;
            if (x >= _cellCount) x = _cellCount - 1;
            if (y >= _cellCount) y = _cellCount - 1;

            _tempCellBoids.Clear();

            // Cells off the grid are skipped, so blocks near an edge are clipped; the results hold
            // boids in cell order, with no distance test.
            for (int xx = x - index; xx <= x + index; xx++)
            {
                if (xx < 0 || xx >= _cellCount)
                {
                    continue;
                }

                for (int yy = y - index; yy <= y + index; yy++)
                {
                    if (yy < 0 || yy >= _cellCount)
                    {
                        continue;
                    }

                    List<Boid> results = _cells[yy * _cellCount + xx];
                    _tempCellBoids.AddRange(results);
                }
            }

            return _tempCellBoids;
        }

        public void Rebuild()
        {
            // Empty all cells
            for (int i = 0; i < _cells.Length; i++)
            {
                _cells[i].Clear();
            }

            // Re-populate cells with Boids
            for (int i = 0; i < _boids.Count; i++)
            {
                Boid boid = _boids[i];
                IList<Boid> cell = FindCellContaining(boid.Position.x, boid.Position.y);
                cell.Add(boid);
            }
        }
    }
}
