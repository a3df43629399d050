/*
 * An ordered set of Renderables with a current level that callers read through Renderable.
 */
using UnityEngine;

namespace Prinelix
{
	[System.Serializable]
	public class RenderableWithLods
	{
		[SerializeField] private Renderable[] _lods;

		private int _lod;

		public Renderable Renderable => _lods[_lod];

		public void SetLod(int level)
		{
			// Levels above the last index are clamped to it. With three entries, SetLod(5) selects
			// index 2.
			_lod = Mathf.Min(level, _lods.Length - 1);
		}

		public int GetLod()
		{
			return _lod;
		}
	}
}
