/*
 * Loads one named asset from a bundle that AssetBundleManager must already hold. DoUpdate returns
 * true while that bundle is missing, then starts LoadAssetAsync and returns false from then on.
 * GetAsset gives null until the request finishes, or when the asset isn't a TObject.
 */
using UnityEngine;

namespace Prinelix;

public class LoadAssetOperation : LoadAssetOperationBase
{
	private readonly string _assetName;

	private readonly string _assetBundleName;

	private AssetBundleRequest _request;

	public LoadAssetOperation(string assetName, string assetBundleName)
	{
		_assetName = assetName;
		_assetBundleName = assetBundleName;
	}

	public override bool DoUpdate()
	{
		if (_request != null)
		{
			return false;
		}
		AssetBundle assetBundle = Singleton<AssetBundleManager>.Instance.GetAssetBundle(_assetBundleName);
		if (assetBundle != null)
		{
			_request = assetBundle.LoadAssetAsync(_assetName);
			return false;
		}
		return true;
	}

	public override bool IsDone()
	{
		return _request != null && _request.isDone;
	}

	public override TObject GetAsset<TObject>()
	{
		if (_request != null && _request.isDone)
		{
			return _request.asset as TObject;
		}
		return null;
	}
}
