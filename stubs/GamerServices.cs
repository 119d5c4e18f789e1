// Stand-in for Microsoft.Xna.Framework.GamerServices: the Xbox LIVE services (trial, marketplace,
// sign-in, gamer profiles) and the avatar renderer, which MonoGame and these machines lack.
// Plain: the game stays an unpaid trial, nothing is bought, and the avatar renderer draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// The game is unpaid: this stays true unless a test's own call sets it to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// The sign-in finishes at once, so the guide is never left open.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// There is no marketplace here: nothing is bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Signs a local gamer in on each of the first paneCount pads.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (int i = 0; i < Math.Min(paneCount, 4); i++)
                Gamer.SignedInGamers.SignIn((PlayerIndex)i);
        }
    }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = new SignedInGamer[4];

        /// <summary>
        /// Null where nobody is signed in on that pad.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }

        internal void SignIn(PlayerIndex index)
        {
            if (gamers[(int)index] == null)
                gamers[(int)index] = new SignedInGamer(index);
        }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; }

        /// <summary>
        /// Each gamer keeps one avatar from sign-in on.
        /// </summary>
        internal AvatarDescription Avatar { get; } = AvatarDescription.CreateRandom();

        internal SignedInGamer(PlayerIndex index)
        {
            PlayerIndex = index;
        }

        public GamerProfile GetProfile()
        {
            return new GamerProfile(PlayerIndex);
        }
    }

    public class GamerProfile
    {
        private const int PictureSize = 64;
        private readonly PlayerIndex index;

        internal GamerProfile(PlayerIndex index)
        {
            this.index = index;
        }

        /// <summary>
        /// A plain one-colour picture per pad, as a 24-bit BMP stream.
        /// </summary>
        public Stream GetGamerPicture()
        {
            int dataSize = PictureSize * PictureSize * 3;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)'B'); writer.Write((byte)'M');
            writer.Write(54 + dataSize); writer.Write(0); writer.Write(54);
            writer.Write(40); writer.Write(PictureSize); writer.Write(PictureSize);
            writer.Write((short)1); writer.Write((short)24);
            writer.Write(0); writer.Write(dataSize); writer.Write(2835); writer.Write(2835); writer.Write(0); writer.Write(0);
            byte shade = (byte)(60 + 60 * (int)index);
            for (int i = 0; i < PictureSize * PictureSize; i++)
            {
                writer.Write(shade); writer.Write((byte)160); writer.Write((byte)(255 - shade));
            }
            stream.Position = 0;
            return stream;
        }
    }

    public class AvatarDescription
    {
        private static readonly Random random = new Random();

        public bool IsValid { get; }

        /// <summary>
        /// Height in metres.
        /// </summary>
        public float Height { get; }

        private AvatarDescription(float height)
        {
            IsValid = true;
            Height = height;
        }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription(1.35f + 0.3f * (float)random.NextDouble());
        }

        /// <summary>
        /// The gamer's avatar is at hand, so the callback runs before this returns.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object asyncState)
        {
            IAsyncResult result = new DescriptionResult(((SignedInGamer)gamer).Avatar, asyncState);
            if (callback != null)
                callback(result);
            return result;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return ((DescriptionResult)result).Description;
        }

        private class DescriptionResult : IAsyncResult
        {
            public readonly AvatarDescription Description;

            public DescriptionResult(AvatarDescription description, object asyncState)
            {
                Description = description;
                AsyncState = asyncState;
            }

            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }

    public enum AvatarRendererState { Loading, Ready, Unavailable }

    /// <summary>
    /// The renderer draws nothing. Its skeleton is a plain standing figure, feet at the origin and
    /// facing -Z, in metres, so the game's bone-bound collision spheres sit on a body.
    /// </summary>
    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;

        // bone, parent, x, y, z (world position of the bone in the bind pose); every bone not
        // listed sits on the root.
        private static readonly float[,] skeleton =
        {
            { 0, -1, 0, 0.85f, 0 },             // Root
            { 1, 0, 0, 0.95f, 0 },              // BackLower
            { 2, 0, 0.1f, 0.85f, 0 },           // HipLeft
            { 3, 0, -0.1f, 0.85f, 0 },          // HipRight
            { 5, 1, 0, 1.15f, 0 },              // BackUpper
            { 6, 2, 0.1f, 0.45f, 0 },           // KneeLeft
            { 8, 3, -0.1f, 0.45f, 0 },          // KneeRight
            { 12, 5, 0.08f, 1.3f, 0 },          // CollarLeft
            { 14, 5, 0, 1.35f, 0 },             // Neck
            { 16, 5, -0.08f, 1.3f, 0 },         // CollarRight
            { 19, 14, 0, 1.45f, 0 },            // Head
            { 20, 12, 0.18f, 1.3f, 0 },         // ShoulderLeft
            { 21, 6, 0.1f, 0.02f, -0.12f },     // ToeLeft
            { 22, 16, -0.18f, 1.3f, 0 },        // ShoulderRight
            { 23, 8, -0.1f, 0.02f, -0.12f },    // ToeRight
            { 25, 20, 0.2f, 1.05f, -0.1f },     // ElbowLeft
            { 28, 22, -0.2f, 1.05f, -0.1f },    // ElbowRight
            { 33, 25, 0.18f, 0.9f, -0.3f },     // WristLeft
            { 36, 28, -0.18f, 0.9f, -0.3f },    // WristRight
            { 42, 33, 0.18f, 0.9f, -0.35f },    // SpecialLeft
            { 49, 36, -0.18f, 0.9f, -0.35f },   // SpecialRight
        };

        private static readonly Matrix[] bindPose = new Matrix[BoneCount];
        private static readonly int[] parentBones = new int[BoneCount];
        private static readonly IList<Matrix> bindPoseView = Array.AsReadOnly(bindPose);
        private static readonly IList<int> parentBonesView = Array.AsReadOnly(parentBones);

        static AvatarRenderer()
        {
            Vector3[] position = new Vector3[BoneCount];
            for (int i = 0; i < BoneCount; i++)
                parentBones[i] = i == 0 ? -1 : 0;
            for (int row = 0; row < skeleton.GetLength(0); row++)
            {
                int bone = (int)skeleton[row, 0];
                parentBones[bone] = (int)skeleton[row, 1];
                position[bone] = new Vector3(skeleton[row, 2], skeleton[row, 3], skeleton[row, 4]);
            }
            for (int i = 0; i < BoneCount; i++)
            {
                if (parentBones[i] == 0 && position[i] == Vector3.Zero)
                    position[i] = position[0];
                Vector3 parent = parentBones[i] == -1 ? Vector3.Zero : position[parentBones[i]];
                bindPose[i] = Matrix.CreateTranslation(position[i] - parent);
            }
        }

        public AvatarRenderer(AvatarDescription description)
        {
        }

        public IList<Matrix> BindPose
        {
            get { return bindPoseView; }
        }

        public IList<int> ParentBones
        {
            get { return parentBonesView; }
        }

        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 LightColor { get; set; }
        public Vector3 LightDirection { get; set; }

        public AvatarRendererState State
        {
            get { return AvatarRendererState.Ready; }
        }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        public void Dispose()
        {
        }
    }

    public struct AvatarExpression
    {
    }

    public enum AvatarAnimationPreset { Stand1, Celebrate, MaleCry }

    public interface IAvatarAnimation
    {
        IList<Matrix> BoneTransforms { get; }
        TimeSpan CurrentPosition { get; set; }
        AvatarExpression Expression { get; }
        TimeSpan Length { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }

    /// <summary>
    /// A preset animation: the bind pose, held for a fixed length.
    /// </summary>
    public class AvatarAnimation : IAvatarAnimation
    {
        private static readonly IList<Matrix> bindPose = Array.AsReadOnly(CreateBindPose());

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        public IList<Matrix> BoneTransforms
        {
            get { return bindPose; }
        }

        public TimeSpan CurrentPosition { get; set; }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        public TimeSpan Length
        {
            get { return TimeSpan.FromSeconds(2); }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition = Advance(CurrentPosition, elapsedAnimationTime, Length, loop);
        }

        internal static Matrix[] CreateBindPose()
        {
            Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
            for (int i = 0; i < bones.Length; i++)
                bones[i] = Matrix.Identity;
            return bones;
        }

        /// <summary>
        /// Moves a play position on, wrapping past the end when it loops and holding at the end
        /// when it doesn't.
        /// </summary>
        internal static TimeSpan Advance(TimeSpan position, TimeSpan elapsed, TimeSpan length, bool loop)
        {
            position += elapsed;
            if (position < length)
                return position;
            if (!loop || length <= TimeSpan.Zero)
                return length;
            return TimeSpan.FromTicks(position.Ticks % length.Ticks);
        }
    }
}
