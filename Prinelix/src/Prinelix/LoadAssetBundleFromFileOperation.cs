/*
 * Loads an asset bundle asynchronously from FilePath.ASSET_BUNDLES_FOLDER, and the request starts
 * in the constructor. DoUpdate returns true until the finished request's bundle has been stored in
 * AssetBundle, then returns false.
 */
using System.IO;
using UnityEngine;

namespace Prinelix;

public class LoadAssetBundleFromFileOperation : LoadOperationBase
{
	private readonly AssetBundleCreateRequest _request;

	private bool _loaded;

	public AssetBundle AssetBundle { get; private set; }

	public string AssetBundleName { get; }

	public LoadAssetBundleFromFileOperation(string assetBundleName)
	{
		AssetBundleName = assetBundleName;
		string path = Path.Combine(FilePath.ASSET_BUNDLES_FOLDER, AssetBundleName);
		_request = AssetBundle.LoadFromFileAsync(path);
	}

	public override bool DoUpdate()
	{
		if (!_loaded && IsDone())
		{
			AssetBundle = _request.assetBundle;
			_loaded = true;
		}
		return !_loaded;
	}

	public override bool IsDone()
	{
		return _request != null && _request.isDone;
	}
}
