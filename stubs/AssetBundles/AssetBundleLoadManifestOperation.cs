// Stand-in for Unity's AssetBundleManager sample: loading the bundle manifest. The stand-in has no manifest file, so it is done at once.
namespace AssetBundles
{
    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        public override bool IsDone()
        {
            return true;
        }
    }
}
