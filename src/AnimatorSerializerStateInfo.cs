/*
 * Snapshot of one Animator layer: the full path hash of its state and its normalized playback
 * time.
 */
using System;

[Serializable]
public class AnimatorSerializerStateInfo
{
    public int stateNameHash;
    public float stateAnimationOffset;
}
