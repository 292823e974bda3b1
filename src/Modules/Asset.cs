using System;
using System.IO;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace GorpMod.Modules
{
    /// <summary>
    /// Loads the mod's asset bundle from beside the plug-in, and the game's assets by address.
    /// </summary>
    public static class Asset
    {
        public static void LoadAssetBundleAsync(string bundleName, Action<AssetBundle> onLoaded)
        {
            string path = Path.Combine(Path.GetDirectoryName(GorpPlugin.instance.Info.Location), bundleName);
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
            request.completed += _ => onLoaded(request.assetBundle);
        }

        public static void LoadAssetAsync<T>(string key, Action<T> onLoaded) where T : UnityEngine.Object
        {
            Addressables.LoadAssetAsync<T>(key).Completed += handle => onLoaded(handle.Result);
        }
    }
}
