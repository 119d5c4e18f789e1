// Stand-in for the SkinnedModel library (skeleton, keyframed clips and a player that poses the
// skeleton). Small but real: a clip's keyframes are applied down the skeleton's hierarchy.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }

    /// <summary>
    /// Keyframes are in time order.
    /// </summary>
    public class AnimationClip
    {
        public TimeSpan Duration;
        public List<Keyframe> Keyframes = new List<Keyframe>();
    }

    /// <summary>
    /// A skeleton: bind pose (bone to parent), inverse bind pose (world to bone) and each bone's
    /// parent, lower than its own index, -1 for the root.
    /// </summary>
    public class SkinningData
    {
        public Dictionary<string, AnimationClip> AnimationClips = new Dictionary<string, AnimationClip>();
        public Dictionary<string, int> BoneIndices = new Dictionary<string, int>();
        public List<Matrix> BindPose = new List<Matrix>();
        public List<Matrix> InverseBindPose = new List<Matrix>();
        public List<int> SkeletonHierarchy = new List<int>();
    }

    public class AnimationPlayer
    {
        private readonly SkinningData skinningData;
        private readonly Matrix[] boneTransforms, worldTransforms, skinTransforms;
        private AnimationClip currentClip;
        private TimeSpan currentTime;

        public AnimationPlayer(SkinningData skinningData)
        {
            this.skinningData = skinningData;
            int count = skinningData.BindPose.Count;
            boneTransforms = new Matrix[count];
            worldTransforms = new Matrix[count];
            skinTransforms = new Matrix[count];
        }

        public void StartClip(AnimationClip clip)
        {
            currentClip = clip;
            currentTime = TimeSpan.Zero;
            skinningData.BindPose.CopyTo(boneTransforms);
        }

        /// <summary>
        /// Moves the clip on (looping) and poses the skeleton under rootTransform.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            if (relativeToCurrentTime)
                time += currentTime;
            if (currentClip.Duration > TimeSpan.Zero)
                time = TimeSpan.FromTicks(time.Ticks % currentClip.Duration.Ticks);
            skinningData.BindPose.CopyTo(boneTransforms);
            foreach (Keyframe keyframe in currentClip.Keyframes)
            {
                if (keyframe.Time > time)
                    break;
                boneTransforms[keyframe.Bone] = keyframe.Transform;
            }
            currentTime = time;

            for (int bone = 0; bone < worldTransforms.Length; bone++)
            {
                int parent = skinningData.SkeletonHierarchy[bone];
                worldTransforms[bone] = boneTransforms[bone] * (parent < 0 ? rootTransform : worldTransforms[parent]);
                skinTransforms[bone] = skinningData.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        public Matrix[] GetWorldTransforms()
        {
            return worldTransforms;
        }

        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }
    }
}
