/*
 * Represents an attack hitbox that stays inactive for a start delay, then lives for a set time
 * before marking itself dead, with both counted in milliseconds of game time. The constructor and
 * SetMoreParameters both turn frame counts into those millisecond timers, and each customUpdate
 * overload counts them down before handing positioning to the base sphere. When it touches a
 * player's sphere it passes itself to that player's TakeDamage; against another attack sphere, the
 * one with less damage is switched off.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace Avatar_SSBM
{
    public class CollisionSphere_Attack : CollisionSphere
    {
        public int Damage = 0;
        public int Knockback = 0;
        public float Delay = 0;
        public int LifeSpan = 0;
        public Vector2 LaunchVector = Vector2.Zero;
        /// <summary>
        /// Only SetMoreParameters assigns HitLag; the constructor leaves it at zero.
        /// </summary>
        public int HitLag = 0;

        public string AttackID = "";

        public CollisionSphere_Attack(int radius, float offset, string boneName, Player owner, Game1 game, 
            int damage, int knockback, int startFrame, int frameLifeSpan, Vector2 launchVector, string attackID)
            : base(radius, offset, boneName, owner, game)
        {
            Colour = Color.Red;

            int fps = 60;

            Damage = damage;
            Knockback = knockback;

            LaunchVector = launchVector;

            // 1000 / fps is integer division, giving 16 ms per frame rather than 16.67, so
            // startFrame 3 becomes 48 ms and frame timings run slightly short.
            Delay = (1000 / fps) * startFrame;
            LifeSpan = (1000 / fps) * frameLifeSpan;

            // Prefixing the controller index number keeps the same move's ID distinct per player,
            // e.g. index 1 and "jab" give "1jab".
            AttackID = (int)owner.ControllerIndex + attackID;
        }

        public void SetMoreParameters(int radius, float offset, string boneName, Player owner, 
            int damage, int knockback, int startFrame, int frameLifeSpan, Vector2 launchVector, int hitLag, string attackID)
        {
            int fps = 60;

            Damage = damage;
            Knockback = knockback;

            LaunchVector = launchVector;

            Delay = (1000 / fps) * startFrame;
            LifeSpan = (1000 / fps) * frameLifeSpan;

            HitLag = hitLag;

            AttackID = (int)owner.ControllerIndex + attackID;
            base.SetParameters(radius, offset, boneName, owner);
        }

        public override void customUpdate(Matrix[] worldTransforms, SkinningData skinningData, GameTime gameTime)
        {
            // During the delay the base update is skipped, so the sphere is positioned only on the
            // update where the delay runs out.
            if (Delay > 0)
            {
                Delay -= gameTime.ElapsedGameTime.Milliseconds;

                if (Delay <= 0)
                {
                    Delay = 0;
                    base.customUpdate(worldTransforms, skinningData, gameTime);
                }
            }
            else
            {
                // Alive is cleared one update after LifeSpan reaches zero, and the base still
                // updates that frame; a 32 ms life at 16 ms steps goes 32, 16, 0, then dies.
                if (LifeSpan > 0) { LifeSpan -= gameTime.ElapsedGameTime.Milliseconds; }
                else if (LifeSpan <= 0) { LifeSpan = 0; Alive = false; }

                base.customUpdate(worldTransforms, skinningData, gameTime);
            }
        }

        public override void customUpdate(List<Matrix> worldTransforms, GameTime gameTime)
        {

            if (Delay > 0)
            {
                Delay -= gameTime.ElapsedGameTime.Milliseconds;

                if (Delay <= 0)
                {
                    Delay = 0;
                    base.customUpdate(worldTransforms, gameTime);
                }
            }
            else
            {
                if (LifeSpan > 0) { LifeSpan -= gameTime.ElapsedGameTime.Milliseconds; }
                else if (LifeSpan <= 0) 
                {
                    LifeSpan = 0; 
                    Alive = false;
                }

                base.customUpdate(worldTransforms, gameTime);
            }
        }

        public override void onCollision(CollisionSphere other)
        {
            if (!Alive) return;

            if (other is CollisionSphere_Player)
            {
                other.Owner.TakeDamage(this);
            }
            else if (other is CollisionSphere_Attack)
            {
                // Only a strictly weaker opposing attack is killed here, so two attacks with equal
                // damage both stay alive.
                if (((CollisionSphere_Attack)other).Damage < this.Damage)
                    other.Alive = false;
            }
        }
    }
}
