using UnityEngine;

namespace Prinelix;

/// <summary>
/// Wraps an asset already in memory as a finished load. IsDone is always true, DoUpdate always
/// false, and GetAsset returns null when the asset isn't a TObject.
/// </summary>
public class LoadAssetOperationSimulation : LoadAssetOperationBase
{
	private readonly UnityEngine.Object _asset;

	public LoadAssetOperationSimulation(UnityEngine.Object asset)
	{
		_asset = asset;
	}

	public override bool DoUpdate()
	{
		return false;
	}

	public override bool IsDone()
	{
		return true;
	}

	public override TObject GetAsset<TObject>()
	{
		return _asset as TObject;
	}
}
