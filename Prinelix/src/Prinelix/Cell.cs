using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    // A square patch of the world that holds cell objects. The id follows the cell's place on the
    // lattice of its size, so a cell moved back onto an earlier place gets that place's id again.
    public class Cell<T> : ICell where T : class, ICellObject
    {
        private const int NO_LOD = -1;

        private readonly Transform _transform;
        private readonly List<T> _objects = new List<T>();
        private int _lod = NO_LOD;

        public event Action<int> LodChanged;
        public event Action<T> CellObjectFreed;

        public Cell(Transform transform, Vector3 size)
        {
            _transform = transform;
            Size = size;
        }

        public Transform ObjectContainer { get; set; }
        public Vector3 Size { get; }
        public bool Generated { get; set; }
        public bool Loaded { get; set; }
        public IList<T> Objects => _objects;

        public Vector3 Position
        {
            get => _transform.position;
            set => _transform.position = value;
        }

        // 16 bits of lattice x, 16 of lattice z.
        public int Id
        {
            get
            {
                Vector3 position = Position;
                int x = Mathf.RoundToInt(position.x / Size.x);
                int z = Mathf.RoundToInt(position.z / Size.z);
                return ((x & 0xFFFF) << 16) | (z & 0xFFFF);
            }
        }

        // Setting a new level tells the subscribed objects; setting the same one does nothing.
        public int Lod
        {
            get => _lod;
            set
            {
                if (_lod == value)
                    return;

                _lod = value;
                LodChanged?.Invoke(value);
            }
        }

        // Forgets the level, so the next one set is announced even if it is the same as before.
        public void ResetLod()
        {
            _lod = NO_LOD;
        }

        public void AddCellObject(T cellObject)
        {
            _objects.Add(cellObject);
            cellObject.Freed += CellObject_Freed;
            cellObject.Destroyed += CellObject_Destroyed;
            cellObject.Subscribe(this);
        }

        public void RemoveCellObject(T cellObject)
        {
            _objects.Remove(cellObject);
            cellObject.Freed -= CellObject_Freed;
            cellObject.Destroyed -= CellObject_Destroyed;
            cellObject.Unsubscribe(this);
        }

        private void CellObject_Freed(ICellObject cellObject)
        {
            T freed = (T)cellObject;
            RemoveCellObject(freed);
            CellObjectFreed?.Invoke(freed);
        }

        private void CellObject_Destroyed(ICellObject cellObject)
        {
            RemoveCellObject((T)cellObject);
        }
    }
}
