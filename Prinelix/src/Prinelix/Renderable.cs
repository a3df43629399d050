/*
 * A mesh paired with the material it is drawn with.
 */
using UnityEngine;

namespace Prinelix
{
	[System.Serializable]
	public class Renderable
	{
		public Mesh Mesh;
		public Material Material;
	}
}
