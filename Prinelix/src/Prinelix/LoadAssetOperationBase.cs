using UnityEngine;

namespace Prinelix;

/// <summary>
/// Load operation whose result is one asset, read as a chosen type.
/// </summary>
public abstract class LoadAssetOperationBase : LoadOperationBase
{
	public abstract TObject GetAsset<TObject>() where TObject : UnityEngine.Object;
}
