/*
 * Scrolls a material's main texture sideways each frame by adding speed times frame time to its X
 * offset.
 */
using UnityEngine;

public class TexScroll : MonoBehaviour {

	[SerializeField]
	private Material _mat;
	private float _offsetX;

	[SerializeField]
	private float _speed;

	// Update is called once per frame
	void Update () {
	
		_offsetX += Time.deltaTime * _speed;

		// The offset returns to 0 only after falling below -1, which is one full tile for negative
		// speeds.
		if (_offsetX < -1f)
			_offsetX = 0;

		
		Vector2 offset = new Vector2(_offsetX, 0);
		
		_mat.SetTextureOffset("_MainTex", offset);
		
	}
}
