/*
 * Bone-attached spheres that follow an animated skeleton and test overlap with one another. Each
 * update rebuilds Position from a local offset pushed through the world transform of the named
 * bone, so the sphere moves with the animation and never drifts from earlier frames. One update
 * overload finds the bone through the skinning data's name table, the other through a fixed
 * name-to-index switch over a plain list of matrices. Overlap is a centre-distance test against
 * the sum of radii, and onCollision is an empty hook for subclasses.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;
using CustomAvatarAnimation;

namespace Avatar_SSBM
{
    /// <summary>
    /// These are the bounding spheres for the player
    /// </summary>
    public class CollisionSphere
    {
        public int Radius = 1;
        public float Offset = 0;
        /// <summary>
        /// SetParameters sets Alive back to true, so a sphere taken from a pool of dead ones
        /// becomes active again; a new sphere relies on this initialiser instead.
        /// </summary>
        public bool Alive = true;
        public Color Colour = Color.Black;
        public Vector3 Position = new Vector3();
        public Player Owner;
        public string BoneName;
        private Game1 game;

        public CollisionSphere(int radius, float offset, string boneName, Player owner, Game1 game)
        {
            Radius = radius;
            Offset = offset;
            BoneName = boneName;
            Owner = owner;
            this.game = game;
        }
        /// <summary>
        /// Reinitialises an existing sphere in place so callers can reuse instances instead of
        /// allocating; unlike the constructor it leaves the game reference and Colour unchanged.
        /// </summary>
        public virtual void SetParameters(int radius, float offset, string boneName, Player owner)
        {
            Radius = radius;
            Offset = offset;
            BoneName = boneName;
            Owner = owner;
            Alive = true;
        }

        public virtual void customUpdate(Matrix[] worldTransforms, SkinningData skinningData, GameTime gameTime)
        {
            // Position is rebuilt from the offset on every call, so the local point is Offset
            // units along the bone's X axis before transforming and the previous frame's position
            // is discarded.
            Position = new Vector3(Offset, 0, 0);
            // BoneName has to be a key in BoneIndices for this lookup to find the bone.
            int boneIndex = skinningData.BoneIndices[BoneName];
            BoundingSphere sphere = new BoundingSphere(Position, Radius);
            // Only the transformed centre is kept; any scaling that BoundingSphere.Transform
            // applies to the radius is ignored, so Radius keeps its own units.
            sphere = sphere.Transform(worldTransforms[boneIndex]);
            Position = sphere.Center;
        }
        public virtual void customUpdate(List<Matrix> worldTransforms, GameTime gameTime)
        {
            // Here the offset runs along the bone's Y axis and is scaled by 0.01, so an Offset of
            // 20 places the local point 0.2 units up the bone.
            Position = new Vector3(0, Offset * 0.01f, 0);
            int boneIndex;
            // Maps bone names to fixed positions in worldTransforms; any name not listed falls
            // back to index 0, the same bone as Root.
            switch (BoneName)
            {
                case "Head":
                    boneIndex = 19;
                    break;
                case "Neck":
                    boneIndex = 14;
                    break;
                case "BackLower":
                    boneIndex = 1;
                    break;
                case "BackUpper":
                    boneIndex = 5;
                    break;
                case "CollarLeft":
                    boneIndex = 12;
                    break;
                case "CollarRight":
                    boneIndex = 16;
                    break;
                case "ElbowLeft":
                    boneIndex = 25;
                    break;
                case "ElbowRight":
                    boneIndex = 28;
                    break;
                case "HipLeft":
                    boneIndex = 2;
                    break;
                case "HipRight":
                    boneIndex = 3;
                    break;
                case "KneeLeft":
                    boneIndex = 6;
                    break;
                case "KneeRight":
                    boneIndex = 8;
                    break;
                case "Root":
                    boneIndex = 0;
                    break;
                case "ToeLeft":
                    boneIndex = 21;
                    break;
                case "ToeRight":
                    boneIndex = 23;
                    break;
                case "ShoulderLeft":
                    boneIndex = 20;
                    break;
                case "ShoulderRight":
                    boneIndex = 22;
                    break;
                case "SpecialLeft":
                    boneIndex = 42;
                    break;
                case "SpecialRight":
                    boneIndex = 49;
                    break;
                case "WristLeft":
                    boneIndex = 33;
                    break;
                case "WristRight":
                    boneIndex = 36;
                    break;
                default:
                    boneIndex = 0;
                    break;
            }
            BoundingSphere sphere = new BoundingSphere(Position, Radius);
            sphere = sphere.Transform(worldTransforms[boneIndex]);
            Position = sphere.Center;
        }
        public virtual void customDraw()
        {
            // Draws the sphere model at the current Position, scaled uniformly by Radius and
            // tinted by Colour.
            game.DrawCollisionModel(game.SphereModel, Position, new Vector3(Radius), Colour);
        }
        public virtual bool collidesWith(CollisionSphere other)
        {
            float distance = (other.Position - this.Position).Length();
            // The test is strict: with radii 5 and 20 the spheres collide at a centre distance of
            // 24.9 but not at exactly 25.
            if (distance < other.Radius + Radius)
                return true;
            return false;
        }
        // overridden by subclasses to do sphere-specific checking code
        public virtual void onCollision(CollisionSphere other)
        {
        }
    }
}
