// Stand-in for Unity Cinemachine: the base of virtual cameras. Enabled ones are live; the brain makes the highest-priority live one the active camera.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Registers while enabled and runs each stage's enabled components, then the extensions,
    /// writing the raw result back to the transform.
    /// </summary>
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        [SerializeField]
        private int m_Priority = 10;

        private readonly List<CinemachineExtension> m_extensions = new List<CinemachineExtension>();
        private CameraState m_state;

        public int Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        public string Name
        {
            get { return name; }
        }

        public abstract Transform Follow { get; set; }

        public abstract Transform LookAt { get; set; }

        public CameraState State
        {
            get { return m_state; }
        }

        internal void AddExtension(CinemachineExtension extension)
        {
            if (!m_extensions.Contains(extension))
            {
                m_extensions.Add(extension);
            }
        }

        internal void RemoveExtension(CinemachineExtension extension)
        {
            m_extensions.Remove(extension);
        }

        /// <summary>
        /// Runs the pipeline from the camera's transform: its components for each stage, then the
        /// extensions after that stage. The transform takes the raw result; State holds it with
        /// the extensions' correction.
        /// </summary>
        internal void UpdateCameraState(float deltaTime)
        {
            CameraState state = new CameraState();
            state.RawPosition = transform.position;
            state.RawOrientation = transform.rotation;

            CinemachineComponentBase[] components = GetComponentsInChildren<CinemachineComponentBase>();
            for (int stage = (int)CinemachineCore.Stage.Body; stage <= (int)CinemachineCore.Stage.Finalize; stage++)
            {
                for (int i = 0; i < components.Length; i++)
                {
                    if (components[i].enabled && (int)components[i].Stage == stage)
                    {
                        components[i].MutateCameraState(ref state, deltaTime);
                    }
                }
                // The camera turns to face LookAt in the Aim stage even without an aim component,
                // unlike Cinemachine, where only an aim component turns it.
                if ((CinemachineCore.Stage)stage == CinemachineCore.Stage.Aim && LookAt != null)
                {
                    Vector3 direction = LookAt.position - state.FinalPosition;
                    if (direction.sqrMagnitude > 0f)
                    {
                        state.RawOrientation = Quaternion.LookRotation(direction);
                    }
                }
                for (int i = 0; i < m_extensions.Count; i++)
                {
                    m_extensions[i].InvokePostPipelineStageCallback(this, (CinemachineCore.Stage)stage, ref state, deltaTime);
                }
            }

            transform.position = state.RawPosition;
            transform.rotation = state.RawOrientation;
            m_state = state;
        }

        protected virtual void OnEnable()
        {
            CinemachineCore.AddActiveCamera(this);
        }

        protected virtual void OnDisable()
        {
            CinemachineCore.RemoveActiveCamera(this);
        }
    }
}
