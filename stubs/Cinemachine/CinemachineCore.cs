// Stand-in for Unity Cinemachine: the core registry of live virtual cameras, in the order they went live, and the pipeline stages.
using System.Collections.Generic;

namespace Cinemachine
{
    public sealed class CinemachineCore
    {
        public enum Stage
        {
            Body,
            Aim,
            Noise,
            Finalize
        }

        private static readonly List<CinemachineVirtualCameraBase> s_activeCameras = new List<CinemachineVirtualCameraBase>();

        internal static IList<CinemachineVirtualCameraBase> ActiveCameras
        {
            get { return s_activeCameras; }
        }

        internal static void AddActiveCamera(CinemachineVirtualCameraBase vcam)
        {
            s_activeCameras.Remove(vcam);
            s_activeCameras.Add(vcam);
        }

        internal static void RemoveActiveCamera(CinemachineVirtualCameraBase vcam)
        {
            s_activeCameras.Remove(vcam);
        }
    }
}
