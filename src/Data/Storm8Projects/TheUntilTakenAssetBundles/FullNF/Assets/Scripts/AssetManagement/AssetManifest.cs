/*
 * Combines Unity's AssetBundleManifest, which supplies each bundle's dependencies and hash, with a
 * location manifest that maps asset keys to AssetMetaInfo (bundle name, bundle location, asset
 * path, md5). The location manifest is replaced by merging a server and a client manifest. A
 * bundle-name-to-location map is rebuilt from it after the constructor and after every merge.
 * Without a dependency manifest, lookups report no dependencies and a zeroed hash.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belsavel.Core
{
public class AssetManifest
{
	protected  AssetBundleManifest _dependencyManifest;

	protected Dictionary<string, AssetMetaInfo> _locationManifest;
	protected Dictionary<string, string> _bundleLocationMap;

	public AssetManifest(AssetBundleManifest manifest, Dictionary<string, AssetMetaInfo> assetLocationManifest = null)
	{
		_dependencyManifest = manifest;
		_locationManifest = assetLocationManifest;

		CreateBundleLocationDictionary();
	}

	/// <summary>
	/// Starts from a copy of the client entries, then for each server key keeps the client entry
	/// only when both md5 arrays are non-null and equal byte for byte, otherwise takes the server
	/// entry. A key in both with differing md5 gets the server's info, a client-only key is kept,
	/// and a server-only key is added.
	/// </summary>
	public virtual void UpdateLocationManifest(Dictionary<string, AssetMetaInfo>serverManifest, Dictionary<string, AssetMetaInfo>clientManifest)
	{
		_locationManifest = new Dictionary<string, AssetMetaInfo>(clientManifest);
		foreach (string key in serverManifest.Keys)
		{
			if(clientManifest.ContainsKey(key))
			{
				AssetMetaInfo clientAssetInfo = clientManifest[key];
				AssetMetaInfo serverAssetInfo = serverManifest[key];
				if(clientAssetInfo.md5 != null && serverAssetInfo.md5 != null && clientAssetInfo.md5.SequenceEqual(serverAssetInfo.md5))
				{
					_locationManifest[key] = clientAssetInfo;
				}
				else
				{
					_locationManifest[key] = serverAssetInfo;
				}
			}
			else
			{
				_locationManifest[key] = serverManifest[key];
			}
		}
		
		CreateBundleLocationDictionary();
	}

	/// <summary>
	/// Rebuilt from scratch each time; when several assets share a bundle name, the last one
	/// enumerated decides its location.
	/// </summary>
	protected void CreateBundleLocationDictionary()
	{
		_bundleLocationMap = new Dictionary<string, string>();
		if (_locationManifest == null){ return; }
		foreach (var asset in _locationManifest)
		{
			AssetMetaInfo assetInfo = asset.Value;
			_bundleLocationMap[assetInfo.bundleName] = assetInfo.bundleLocation;
		}
	}

	public string[] AssetBundleDependencies(string assetBundleName)
	{
		if (_dependencyManifest == null)
		{
			return new string[0];
		}
		// GetAllDependencies returns direct and indirect dependencies of the bundle.
		return _dependencyManifest.GetAllDependencies(assetBundleName);
	}

	public Hash128 AssetBundleHash(string assetBundleName)
	{
		if (_dependencyManifest == null)
		{
			return new Hash128(0, 0, 0, 0);
		}
		return _dependencyManifest.GetAssetBundleHash(assetBundleName);
	}

	/// <summary>
	/// Returns null for a null or empty key, or for one absent from the location manifest.
	/// </summary>
	public AssetMetaInfo AssetMetaInfoForAssetKey(string assetKey)
	{
		if (!string.IsNullOrEmpty(assetKey) && _locationManifest.ContainsKey(assetKey))
		{
			return _locationManifest[assetKey];
		}
		return null;
	}

	/// <summary>
	/// Returns null for a null or empty name, or for a bundle with no location entry.
	/// </summary>
	public string AssetBundleLocationForAssetBundleName(string assetBundleName)
	{
		if (!string.IsNullOrEmpty(assetBundleName) && _bundleLocationMap.ContainsKey(assetBundleName))
		{
			return _bundleLocationMap[assetBundleName];
		}
		return null;
	}
}
}
