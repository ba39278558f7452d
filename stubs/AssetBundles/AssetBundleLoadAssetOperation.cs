// Stand-in for Unity's AssetBundleManager sample: loading one asset from a bundle; the asset is the one the host registered under that bundle and name.
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        private readonly Object m_asset;

        public AssetBundleLoadAssetOperation(Object asset)
        {
            m_asset = asset;
        }

        public override bool IsDone()
        {
            return true;
        }

        public T GetAsset<T>() where T : Object
        {
            return m_asset as T;
        }
    }
}
