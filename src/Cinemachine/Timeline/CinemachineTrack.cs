/*
 * A Timeline track, bound to a CinemachineBrain, that holds CinemachineShot clips and mixes them
 * with a CinemachineMixer playable.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Cinemachine.Timeline
{
    [Serializable]
    [TrackClipType(typeof(CinemachineShot))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    [TrackBindingType(typeof(CinemachineBrain))]
    [TrackColor(0.53f, 0f, 0.08f)]
    public class CinemachineTrack : TrackAsset
    {
        /// <summary>
        /// Before the mixer is built, each clip is relabelled with the name of the camera it
        /// resolves to.
        /// </summary>
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            foreach (var clip in GetClips())
            {
                var shot = (CinemachineShot)clip.asset;

                // The exposed reference is resolved through the graph's resolver; a clip whose
                // camera does not resolve keeps its current display name.
                var vcam = shot.VirtualCamera.Resolve(graph.GetResolver());
                if (vcam != null)
                    clip.displayName = vcam.Name;
            }

            var playable = ScriptPlayable<CinemachineMixer>.Create(graph);
            playable.SetInputCount(inputCount);

            return playable;
        }
    }
}
