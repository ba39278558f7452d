// Stand-in for Unity's AssetBundleManager sample: loading a scene from a bundle through the scene manager; done once the scene load has reached its activation point.
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        private readonly AsyncOperation m_request;

        public AssetBundleLoadLevelOperation(AsyncOperation request)
        {
            m_request = request;
        }

        public override bool IsDone()
        {
            return m_request.isDone || m_request.progress >= 0.9f;
        }

        public override AsyncOperation GetAsyncOp()
        {
            return m_request;
        }
    }
}
