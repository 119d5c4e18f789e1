// Stand-in for the custom avatar animation library (its data type, loaded from content, and its
// player). The player does the real work: keyframed bone transforms over time.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    public class Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }

    public class ExpressionKeyframe
    {
        public TimeSpan Time;
        public AvatarExpression Expression;
    }

    /// <summary>
    /// One animation as the content holds it; keyframes are in time order.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public string Name;
        public TimeSpan Length;
        public List<Keyframe> Keyframes;
        public List<ExpressionKeyframe> ExpressionKeyframes;
    }

    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        private readonly TimeSpan length;
        private readonly List<Keyframe> keyframes;
        private readonly List<ExpressionKeyframe> expressionKeyframes;
        private readonly Matrix[] boneTransforms = AvatarAnimation.CreateBindPose();
        private readonly IList<Matrix> boneTransformsView;
        private AvatarExpression expression;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes, List<ExpressionKeyframe> expressionKeyframes)
        {
            this.length = length;
            this.keyframes = keyframes ?? new List<Keyframe>();
            this.expressionKeyframes = expressionKeyframes ?? new List<ExpressionKeyframe>();
            boneTransformsView = Array.AsReadOnly(boneTransforms);
            Update(TimeSpan.Zero, false);
        }

        public IList<Matrix> BoneTransforms
        {
            get { return boneTransformsView; }
        }

        public TimeSpan CurrentPosition { get; set; }

        public AvatarExpression Expression
        {
            get { return expression; }
        }

        public TimeSpan Length
        {
            get { return length; }
        }

        /// <summary>
        /// Each bone takes the transform of its latest keyframe at or before the play position,
        /// and stays at identity before its first.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition = AvatarAnimation.Advance(CurrentPosition, elapsedAnimationTime, length, loop);

            for (int i = 0; i < boneTransforms.Length; i++)
                boneTransforms[i] = Matrix.Identity;
            foreach (Keyframe keyframe in keyframes)
            {
                if (keyframe.Time > CurrentPosition)
                    break;
                boneTransforms[keyframe.Bone] = keyframe.Transform;
            }

            expression = new AvatarExpression();
            foreach (ExpressionKeyframe keyframe in expressionKeyframes)
            {
                if (keyframe.Time > CurrentPosition)
                    break;
                expression = keyframe.Expression;
            }
        }
    }
}
