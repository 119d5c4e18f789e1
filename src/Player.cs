/*
 * Runs a fighter through each frame: first timers for death, queued sounds, queued attack tags,
 * respawn invincibility, kill credit and platform pass-through, then gamepad reading with flick
 * detection, the updateInput hook, facing and speed caps, the inherited physics, and finally
 * animation, collision-sphere refresh and an out-of-bounds death check. Dying costs a life,
 * credits the last attacker, parks the player off screen and starts a timer whose expiry calls
 * Respawn. Hurt spheres track bones every frame, while attack spheres are pooled and only count
 * once alive with no delay left. Attack and jump methods are empty hooks.
 */
using System;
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
    /// This class encapsulates the player avatar. Player avatars need to 
    /// contain all of the heavy lifting, such as input checking, physics calculations,
    /// and animations. 
    /// </summary>
    public class Player : Entity3D
    {
        #region Fields and Properties
        // thresshold values for thumbstick movement
        protected const float THUMBSTICK_THRESSHOLD_RUN = 0.75f;
        protected const float THUMBSTICK_THRESSHOLD_WALK = 0.4f;
        /// <summary>
        /// onCollision also uses this value as the 0.1 factor that scales pushes between two
        /// players.
        /// </summary>
        protected const float THUMBSTICK_THRESSHOLD_ATTACK = 0.1f;

        // how long it takes to pass through a platform (if ever)
        protected const int PASSTHRU_TIME = 200;

        // double tapping down to fast fall
        private const float DOUBLE_TAP_THRESHOLD = 0.25f;

        // smash window time
        private const int SMASH_WINDOW = 80; //ms

        // time spent dying
        protected const int DEATH_TIME = 1500;
        /// <summary>
        /// Milliseconds of invincibility that Respawn grants when tempInvincible is true.
        /// </summary>
        protected const int RESPAWN_INVINCIBILITY = 1500;

        // animations
        protected enum AnimationType
        {
            Idle,
            Walk,
            Run,
            Jump,
            MidAir,
            PreFall,
            Fall,
            Land,
            Hurt1,
            Hurt2,
            Flying,
            Attack_A,
            Attack_FTilt,
            Attack_Dash,
            Attack_FSmash,
            Attack_UTilt,
            Attack_DTilt,
            Attack_NAir,
            Attack_FAir,
            Attack_DAir,
            Attack_BAir,
            Attack_UAir,
            Attack_USmash,
            Attack_DSmash,
            Victory,
            Defeat,
        };

        // inputs
        public GamePadState gps;
        public GamePadState pgps;

        // controller index
        public PlayerIndex ControllerIndex = PlayerIndex.One;

        // player character pic
        protected Texture2D PlayerPic;
        protected Texture2D unknownPic;

        // gross... player orientation
        public bool Right = false;

        // character physical properties
        protected float HEIGHT = 80f;
        protected float WEIGHT = 8.5f;

        // movement properties
        protected float WALK_SPEED = 2.25f;
        protected float RUN_SPEED = 7f;
        protected float AIR_SPEED = 6.5f;
        protected float ACCEL_SPEED_GROUND = 0.9f;
        protected float ACCEL_SPEED_AIR = 0.7f;
        protected float DEACCEL_SPEED_GROUND = 0.9f;
        protected float DEACCEL_SPEED_AIR = 0.975f;
        /// <summary>
        /// customUpdate refills jumpsRemaining to this count on the ground and caps it at 1 in the
        /// air, so leaving a ledge without jumping keeps only one jump.
        /// </summary>
        protected int MAX_JUMPS = 2;
        protected float JUMP_POWER = 10f;
        /// <summary>
        /// customUpdate clamps downward Y velocity to minus this value; upward speed is capped
        /// separately at 20.
        /// </summary>
        protected float MAX_FALLSPEED = 7f;

        // health
        protected int MAX_HEALTH = 100;
        protected int health = 250;
        /// <summary>
        /// Values below zero are stored as 0; there is no upper clamp, so health can be set above
        /// MAX_HEALTH.
        /// </summary>
        protected int Health
        {
            get { return health; }
            set { health = value;
                if (health <= 0)
                    health = 0;
            }
        }
        /// <summary>
        /// Changes only the cap; current health stays as it is until the next Respawn sets it to
        /// the new maximum.
        /// </summary>
        public void SetMaxHealth(int maxHealth)
        {
            MAX_HEALTH = maxHealth;
        }

        // for movement
        protected float rotationZ = 0f; // this is for animation stuff
        protected PlayerState PlayerState = PlayerState.Ready;
        protected int jumpsRemaining = 0;

        // pass thru platforms
        protected int passThruTimer = 0;

        // smash input double tap
        protected SmashDirection SmashEvent = SmashDirection.None;
        /// <summary>
        /// Counts down the 80 ms window opened by a sharp stick flick; when it reaches zero,
        /// SmashEvent returns to None.
        /// </summary>
        private float smashTimer = 0f;

        // lives for VS mode
        private int lives = 1;
        public int Lives
        {
            get { return lives; }
            set { lives = value; }
        }
        /// <summary>
        /// Milliseconds left before Respawn runs; while this is positive, update and draw are
        /// skipped.
        /// </summary>
        protected int deathTimer = 0;
        protected int invincibilityTimer = 0;
        public int DeathTimer
        {
            get { return deathTimer; }
        }
        // player kills
        protected int kills = 0;
        public int Kills
        {
            get { return kills; }
            set { kills = value; }
        }

        // for kill credits
        protected int lastHitBy = -1;
        /// <summary>
        /// Milliseconds before credit for lastHitBy lapses; this timer does not count down while
        /// the player is Flying.
        /// </summary>
        protected int lastHitByTimer = 0;
        protected int KILL_CREDIT_TIME = 3000; // ms

        // list of sounds to play later
        class delayedSound
        {
            /// <summary>
            /// A negative DelayTime marks the entry as free for reuse, and -100 is the idle value
            /// used on reset.
            /// </summary>
            public int DelayTime = -100;
            public string AssetName = "";
        }
        List<delayedSound> delayedSoundsList = new List<delayedSound>();

        /// <summary>
        /// Reuses a free entry or grows the list; the sound plays, together with a controller
        /// rumble, on the first update after its delay drops below zero.
        /// </summary>
        protected void QueueSound(string cueName, int delayInMilliseconds)
        {
            delayedSound newSound = findInactiveSound();
            newSound.AssetName = cueName;
            newSound.DelayTime = delayInMilliseconds;
        }
        private delayedSound findInactiveSound()
        {
            foreach (delayedSound ds in delayedSoundsList)
                if (ds.DelayTime < 0) return ds;

            delayedSound newsound = new delayedSound();
            delayedSoundsList.Add(newsound);
            return newsound;
        }
        protected void StopAllSounds()
        {
            // Marks every queued sound idle, so none of them will play or rumble.
            foreach (delayedSound ds in delayedSoundsList)
                ds.DelayTime = -100;
        }
        // list of attacks delayed some ms, to sync with animation
        // this is useful in situations like pressing A a second time before
        // a jab animation is complete
        class attackInfo
        {
            /// <summary>
            /// A LifeSpan above zero marks a live entry that IsAttackInQueue can match; a negative
            /// value marks it free for reuse.
            /// </summary>
            public int LifeSpan = -100;
            public string AttackID = "";
        }
        List<attackInfo> attackInfoList = new List<attackInfo>();

        protected void QueueAttackInfo(string attackID, int lifeSpan)
        {
            attackInfo newAttack = findInactiveAttackInfo();
            newAttack.AttackID = attackID;
            newAttack.LifeSpan = lifeSpan;
        }
        private attackInfo findInactiveAttackInfo()
        {
            foreach (attackInfo ai in attackInfoList)
                if (ai.LifeSpan < 0) return ai;

            attackInfo newai = new attackInfo();
            attackInfoList.Add(newai);
            return newai;
        }
        /// <summary>
        /// True only while an entry with this ID still has lifespan left, so an expired or cleared
        /// entry never matches.
        /// </summary>
        protected bool IsAttackInQueue(string attackID)
        {
            foreach (attackInfo ai in attackInfoList)
            {
                if (ai.LifeSpan > 0 && ai.AttackID == attackID)
                    return true;
            }
            return false;
        }
        protected void ClearAttackInfo()
        {
            foreach (attackInfo ai in attackInfoList)
            {
                ai.LifeSpan = -100;
                ai.AttackID = "";
            }
        }
        // invincibility fx timer
        int fxTimer = 0;

        // animation player...
        public AnimationPlayer AnimationPlayer;
        private SkinningData skinningData;
        /// <summary>
        /// Name of the clip that is playing, used by playAnimation to avoid restarting the same
        /// clip.
        /// </summary>
        string currentAnim = "Idle";

        /// <summary>
        /// Hurt spheres are permanent and always counted; attack spheres are pooled and count only
        /// while Alive with Delay at zero.
        /// </summary>
        public List<CollisionSphere_Player> Col_Player = new List<CollisionSphere_Player>();
        public List<CollisionSphere_Attack> Col_Attack = new List<CollisionSphere_Attack>();
        #endregion

        public Player(Vector3 position, Model model, Vector3 dimensions, Texture2D texture, Game1 game, PlayerIndex pIndex) : base(position, model, dimensions, texture, game)
        {
            // loadAnimationContent throws if the model has no SkinningData tag, so construction
            // fails for models without skinning data.
            loadAnimationContent();
            populateCollisionSpheres();
            Weight = WEIGHT;
            rotationY = 90f;
            CheckCollisions = true;

            unknownPic = game.Content.Load<Texture2D>("Models/Players/unknown");
            ControllerIndex = pIndex;
        }

        public virtual void customUpdate_AnimationsOnly(GameTime gameTime)
        {
            updateAnimations(gameTime);
        }
        
        /// <summary>
        /// Order matters here: a player with no lives does nothing, and a dead player only counts
        /// down to respawn, so none of the timers, input or physics below run in either case.
        /// </summary>
        public override void customUpdate(GameTime gameTime)
        {
            // don't bother updating if we don't have any lives
            if (Lives <= 0) return;

            // if we're dead
            if (deathTimer > 0)
            {
                deathTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (deathTimer <= 0)
                {
                    // Respawn itself calls customUpdate to refresh the spheres, so a full frame
                    // runs inside this call before deathTimer is zeroed again here.
                    Respawn(gameTime, true);
                    deathTimer = 0;
                }
                return;
            }

            // delayed sounds
            foreach (delayedSound ds in delayedSoundsList)
            {
                // Only active entries count down, and a sound fires on the frame its delay first
                // goes negative; a 100 ms delay at 16 ms per frame plays on the seventh update.
                if (ds.DelayTime < 0) continue;
                ds.DelayTime -= gameTime.ElapsedGameTime.Milliseconds;
                if (ds.DelayTime < 0)
                {
                    MIRIZOAudioEngine.GetInstance().PlaySound(ds.AssetName);
                    MIRIZORumbleEngine.GetInstance().RumbleController(ControllerIndex, 125f,
                        new Vector2(0.5f, 0.4f));
                }
            }
            foreach (attackInfo info in attackInfoList)
            {
                // An entry expires when its lifespan reaches zero and goes back to the idle -100
                // state with an empty ID.
                if (info.LifeSpan <= 0) continue;
                info.LifeSpan -= gameTime.ElapsedGameTime.Milliseconds;
                if (info.LifeSpan <= 0)
                {
                    info.LifeSpan = -100;
                    info.AttackID = "";
                }
            }

            // if we're invincible
            if (invincibilityTimer > 0)
            {
                invincibilityTimer -= gameTime.ElapsedGameTime.Milliseconds;
                fxTimer += gameTime.ElapsedGameTime.Milliseconds;
                // For as long as invincibility lasts, one glow particle spawns every 75 ms at a
                // random point inside the player's bounds.
                if (fxTimer >= 75)
                {
                    fxTimer = 0;
                    ParticleFactory.getInstance().makeP_Glowy(new Vector3(
                        Game1.RandomNumber.Next((int)MinX, (int)MaxX),
                        Game1.RandomNumber.Next((int)MinY, (int)MaxY),
                        Game1.RandomNumber.Next((int)MinZ, (int)MaxZ)
                        ));
                }
            }
            // reset hit timer
            // check to flying because of thwomp -- don't want to clear hit timer at the top of the level so you can't give credit
            if (lastHitByTimer > 0 && this.PlayerState != PlayerState.Flying)
            {
                lastHitByTimer -= gameTime.ElapsedGameTime.Milliseconds;
                // Once the timer runs out, no player gets credit for this player's next death.
                if (lastHitByTimer <= 0)
                    lastHitBy = -1;
            }

            // passThru platforms...
            if (passThruTimer > 0)
            {
                // When the pass-through timer expires, PassThru is switched off and platforms
                // become solid again.
                passThruTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (passThruTimer <= 0)
                {
                    passThruTimer = 0;
                    PassThru = false;
                }
            }
            
            // continue...

            // grab inputs
            gps = GamePad.GetState(ControllerIndex);

            // double press the analog stick to do fast things
            // double press down to fast fall
            if (gps.ThumbSticks.Left.Length() - pgps.ThumbSticks.Left.Length() > DOUBLE_TAP_THRESHOLD)
            {
                // A rise in stick deflection of more than 0.25 within one frame counts as a flick,
                // for example 0.1 to 0.9. It opens an 80 ms window and takes its direction from
                // the larger axis, and ties go to the vertical axis.
                smashTimer = SMASH_WINDOW;
                if (Math.Abs(gps.ThumbSticks.Left.X) > Math.Abs(gps.ThumbSticks.Left.Y))
                {
                    if (gps.ThumbSticks.Left.X > 0)
                        SmashEvent = SmashDirection.Right;
                    else
                        SmashEvent = SmashDirection.Left;
                }
                else
                {
                    if (gps.ThumbSticks.Left.Y > 0)
                        SmashEvent = SmashDirection.Up;
                    else
                        SmashEvent = SmashDirection.Down;
                }
            }
            if (smashTimer > 0)
            {
                smashTimer -= gameTime.ElapsedGameTime.Milliseconds;
                if (smashTimer <= 0)
                {
                    smashTimer = 0;
                    SmashEvent = SmashDirection.None;
                }
            }

            updateInput(gameTime);
            // Saving gps into pgps only after updateInput keeps the previous frame's state
            // available to that hook and to next frame's flick test.
            pgps = gps;

            // set rotation
            if (PlayerState == PlayerState.Flying)
            {
                // While flying, the model spins by 0.5 radians per frame instead of easing toward
                // a facing.
                rotationY += 0.5f;
            }
            else if (Right)
            {
                // Otherwise the facing turns 32 degrees per frame toward 90 degrees when facing
                // right or 270 degrees when facing left, and snaps to that angle once it gets
                // there.
                if(rotationY > MathHelper.ToRadians(90f))
                    rotationY -= MathHelper.ToRadians(32f);
                else
                    rotationY = MathHelper.ToRadians(90f);
            }
            else
            {
                if (rotationY < MathHelper.ToRadians(270f))
                    rotationY += MathHelper.ToRadians(32f);
                else
                    rotationY = MathHelper.ToRadians(270f);
            }

            // cap speed to prevent tunneling
            if (Velocity.X > 20f)
                velocity.X = 20f;
            else if (Velocity.X < -20f)
                velocity.X = -20f;
            if (Velocity.Y > 20f)
                velocity.Y = 20f;
            else if (Velocity.Y < -MAX_FALLSPEED)
                velocity.Y = -MAX_FALLSPEED;

            // update
            base.customUpdate(gameTime);

            // This has to follow the physics update so that onGround reflects this frame's
            // movement.
            if (onGround)
                jumpsRemaining = MAX_JUMPS;
            else if (jumpsRemaining > 1)
                jumpsRemaining = 1;

            // Spheres are rebuilt from the animation's world transforms, so the animation must be
            // updated first.
            updateAnimations(gameTime);
            // After the spheres update, leaving the level box kills the player; PlayerBounds packs
            // minimum X, maximum X, maximum Y and minimum Y into its X, Y, Z and W.
            UpdateBoundingSpheres(gameTime);

            // die
            if (Position.X < Game1.INSTANCE.CurrentLevel.PlayerBounds.X)
                Die(gameTime);
            else if (Position.X > Game1.INSTANCE.CurrentLevel.PlayerBounds.Y)
                Die(gameTime);
            else if (Position.Y > Game1.INSTANCE.CurrentLevel.PlayerBounds.Z)
                Die(gameTime);
            else if (Position.Y < Game1.INSTANCE.CurrentLevel.PlayerBounds.W)
                Die(gameTime);
        }

        /// <summary>
        /// Hook for derived characters to act on gps and pgps; it runs every live frame between
        /// flick detection and physics.
        /// </summary>
        protected virtual void updateInput(GameTime gameTime)
        { }

        public override void customDraw()
        {
            // Nothing is drawn while the player is out of lives or waiting to respawn; debug mode
            // adds the spheres and a white box of the entity's dimensions.
            if (Lives <= 0 || deathTimer > 0) return;
            game.DrawSkinnedModel(this);
            if (Game1.Debug)
            {
                DrawBoundingSpheres();
                game.DrawCollisionModel(game.CubeModel, Position, Dimensions, Color.White);
            }
        }

        public void customDrawHUD(SpriteBatch spriteBatch)
        {
            // Each controller gets a 256-pixel HUD slot starting at x 128, so PlayerIndex.Three
            // lands at x 640; without a portrait, the same index picks a 64-pixel column of the
            // shared unknown image.
            if (PlayerPic != null)
                spriteBatch.Draw(PlayerPic, new Rectangle(128 + ((int)ControllerIndex * 256), 588, 96, 96), new Color(255, 255, 255, 160));
            else
                spriteBatch.Draw(unknownPic, new Rectangle(128 + ((int)ControllerIndex * 256), 588, 96, 96), new Rectangle((int)ControllerIndex * 64, 0, 64, 64), new Color(255, 255, 255, 160));

            // draw the health meter...
            if (Lives > 0)
            {
                spriteBatch.Draw(game.HUD, new Vector2(128 + ((int)ControllerIndex * 256), 588), Color.White);
                Color color = Color.White;
                // The bar is green at 70 percent or more, yellow from 30 percent and red below.
                // The yellow test compares Health times 10 with MAX_HEALTH times 3, so 50 of 100
                // gives 500 against 300 and is yellow.
                if (Health >= MAX_HEALTH * 0.7f) color = Color.Green;
                else if (Health * 10 >= MAX_HEALTH * 3) color = Color.Yellow;
                else color = Color.Red;
                // The bar is 160 pixels at full health and shrinks linearly, so 25 of 100 draws 40
                // pixels; it is hidden at zero health or while the death timer runs.
                if (Health > 0 && deathTimer <= 0)
                    spriteBatch.Draw(game.Empty, new Rectangle(128 + ((int)ControllerIndex * 256) + 79, 657, (int)((float)Health / MAX_HEALTH * 160f), 24), color);

                // draw number of lives in HUD
                Vector2 lCounterLoc = new Vector2(128 + ((int)ControllerIndex * 256) + 100, 598);
                // Four black copies offset by 3 pixels on each diagonal form an outline under the
                // white count drawn last.
                spriteBatch.DrawString(Game1.INSTANCE.GameFont, "x" + Lives, lCounterLoc + new Vector2(-3, -3), Color.Black);
                spriteBatch.DrawString(Game1.INSTANCE.GameFont, "x" + Lives, lCounterLoc + new Vector2(3, -3), Color.Black);
                spriteBatch.DrawString(Game1.INSTANCE.GameFont, "x" + Lives, lCounterLoc + new Vector2(3, 3), Color.Black);
                spriteBatch.DrawString(Game1.INSTANCE.GameFont, "x" + Lives, lCounterLoc + new Vector2(-3, 3), Color.Black);
                spriteBatch.DrawString(Game1.INSTANCE.GameFont, "x" + Lives, lCounterLoc + new Vector2(0, 0), Color.White);
            }
        }

        /// <summary>
        /// Loads the skinned model.
        /// </summary>
        protected virtual void loadAnimationContent()
        {
            // Start off playing the idle animation.
            skinningData = Model.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            AnimationPlayer = new AnimationPlayer(skinningData);
            // Clip names in the model must match the AnimationType names, because playAnimation
            // looks clips up by the enum's string.
            AnimationClip clip = skinningData.AnimationClips["Idle"];
            AnimationPlayer.StartClip(clip);
        }
        protected virtual void playAnimation(AnimationType animType)
        {
            string animName = animType.ToString();
            // Returning early keeps a clip that is already playing from restarting on every frame
            // it is requested.
            if (currentAnim == animName) return;
            AnimationClip clip = skinningData.AnimationClips[animName];
            AnimationPlayer.StartClip(clip);
            currentAnim = animName;
        }
        protected virtual void updateAnimations(GameTime gameTime)
        {
            // The root transform combines facing and position, so the bone matrices read later by
            // UpdateBoundingSpheres are already placed in the world.
            AnimationPlayer.Update(gameTime.ElapsedGameTime, true,
                    Matrix.CreateRotationY(rotationY) * Matrix.CreateTranslation(Position));
        }
        protected override void onCollision(Entity3D other, Vector3 adjVector)
        {
            // if it's a player, slow down and move player
            if (other is Player && other != this)
            {
                // Against another player only a tenth of the horizontal correction is applied, so
                // an adjustment of 10 moves this player 1 unit and the two slide apart slowly; the
                // base response is skipped.
                adjVector.Y = 0;
                adjVector.Z = 0;
                adjVector.X = adjVector.X * THUMBSTICK_THRESSHOLD_ATTACK; // slow it way down
                Move(adjVector);
            }
            // when flying, bounce off solid platforms so you don't stick to them
            else
            {
                if (PlayerState == PlayerState.Flying)
                {
                    // Reversing velocity on each axis that needed correcting makes a flying player
                    // bounce off solid platforms; pass-through platforms go straight to the base
                    // response.
                    if (other is Platform && !(other is PassThruPlatform) && (adjVector.X != 0 || adjVector.Y != 0))
                    {
                        if (adjVector.X != 0) velocity.X *= -1;
                        if (adjVector.Y != 0) velocity.Y *= -1;
                    }
                }
                base.onCollision(other, adjVector);
            }
        }

        // returns active attack spheres, used for updated hit calculations
        public List<CollisionSphere_Attack> GetActiveAttackSpheres()
        {
            // Returns a new list on each call, so callers can change it without touching
            // Col_Attack.
            List<CollisionSphere_Attack> retlist = new List<CollisionSphere_Attack>();
            foreach (CollisionSphere_Attack sphere in Col_Attack)
                if (sphere.Alive && sphere.Delay == 0) retlist.Add(sphere);
            return retlist;
        }

        public List<CollisionSphere_Player> GetActivePlayerSpheres()
        {
            List<CollisionSphere_Player> retlist = new List<CollisionSphere_Player>();
            // Hurt spheres have no alive or delay check, so every one is included.
            foreach (CollisionSphere_Player sphere in Col_Player)
                retlist.Add(sphere);
            return retlist;
        }

        public List<CollisionSphere> GetAllActiveSpheres()
        {
            List<CollisionSphere> retlist = new List<CollisionSphere>();
            foreach (CollisionSphere_Attack sphere in Col_Attack)
                if (sphere.Alive && sphere.Delay == 0) retlist.Add(sphere);
            foreach (CollisionSphere_Player sphere in Col_Player)
                retlist.Add(sphere);
            return retlist;
        }

        /**
         * All this shizz goes into updating and drawing
         * player collision spheres
         */
        protected virtual void populateCollisionSpheres()
        {
            // These bone names have to be keys in the skinning data's BoneIndices, because
            // UpdateBoundingSpheres uses the overload that looks bones up by name.
            Col_Player.Add(new CollisionSphere_Player(5, 10f, "LForearm", this, game));
            Col_Player.Add(new CollisionSphere_Player(5, 10f, "RForearm", this, game));
            Col_Player.Add(new CollisionSphere_Player(20, 20f, "Head", this, game));
        }
        /// <summary>
        /// launchVector is given as if facing right and is mirrored here for facing left. A dead
        /// sphere is reused before a new one is added.
        /// </summary>
        protected void AddAttackSphere(int radius, int offset, string boneName, int damage, int knockback, int startFrame, int frameLifeSpan, Vector2 launchVector, int hitLag, string attackID)
        {
            // Launch vectors are written as if facing right; facing left flips the X component, so
            // (5, 3) becomes (-5, 3).
            if (!Right) launchVector.X *= -1;
            CollisionSphere_Attack cs = null;
            foreach (CollisionSphere_Attack sphere in Col_Attack)
            {
                if (!sphere.Alive)
                {
                    cs = sphere;
                    // The first dead sphere is reused in place. A new sphere is appended only when
                    // none is dead, and its HitLag is set afterwards because the constructor call
                    // here does not take it.
                    cs.SetMoreParameters(radius, offset, boneName, this, damage, knockback, startFrame, frameLifeSpan, launchVector, hitLag, attackID);
                    break;
                }
            }
            if (cs == null)
            {
                Col_Attack.Add(new CollisionSphere_Attack(radius, offset, boneName, this, game, damage, knockback, startFrame, frameLifeSpan, launchVector, attackID));
                Col_Attack[Col_Attack.Count - 1].HitLag = hitLag;
            }
        }
        protected void RemoveAllAttackSpheres()
        {
            // The pool is emptied outright rather than marked dead, so later attacks allocate
            // fresh spheres.
            Col_Attack.Clear();
        }
        protected virtual void UpdateBoundingSpheres(GameTime gameTime)
        {
            // Hurt spheres always follow the skeleton; attack spheres follow it only while Alive.
            Matrix[] worldTransforms = AnimationPlayer.GetWorldTransforms();

            foreach (CollisionSphere_Player sphere in Col_Player)
                sphere.customUpdate(worldTransforms, skinningData, gameTime);
            foreach (CollisionSphere_Attack sphere in Col_Attack)
                if (sphere.Alive) sphere.customUpdate(worldTransforms, skinningData, gameTime);
        }
        public void DrawBoundingSpheres()
        {
            foreach (CollisionSphere_Player sphere in Col_Player)
                sphere.customDraw();
            foreach (CollisionSphere_Attack sphere in GetActiveAttackSpheres())
                sphere.customDraw();
        }
        protected virtual void Attack_A()
        {
        }
        protected virtual void Attack_FTilt()
        {
        }
        protected virtual void Attack_UTilt()
        {
        }
        protected virtual void Attack_DTilt()
        {
        }
        protected virtual void Attack_Dash()
        {
        }
        protected virtual void Attack_FSmash()
        {
        }
        protected virtual void Attack_DSmash()
        {
        }
        protected virtual void Attack_USmash()
        {
        }
        protected virtual void Attack_NAir()
        {
        }
        protected virtual void Attack_FAir()
        {
        }
        protected virtual void Attack_DAir()
        {
        }
        protected virtual void Attack_UAir()
        {
        }
        protected virtual void Attack_BAir()
        {
        }
        protected virtual void Jump()
        {
        }
        public virtual void TakeDamage(CollisionSphere_Attack other)
        {
            // Invincibility blocks damage entirely, and only a Ready player switches to Hurt, so a
            // hit in any other state changes nothing here.
            if (invincibilityTimer > 0) return;
            if (PlayerState == PlayerState.Ready)
            {
                PlayerState = PlayerState.Hurt;

                // testing particles...
                Vector3 particleLocation = other.Position - this.Position;
                float length = particleLocation.Length();
                particleLocation.Normalize();
                particleLocation = this.Position + particleLocation * (length / 2);
                particleLocation.Z += 40;
                ParticleFactory.getInstance().makeP_Impact(particleLocation);
            }
        }

        public void Die(GameTime gameTime)
        {
            // While the respawn timer runs, further calls are ignored, so one death costs only one
            // life.
            if (deathTimer > 0) return;
            ParticleFactory.getInstance().makeP_Shockwave(Position, new Vector3(600));
            MIRIZOAudioEngine.GetInstance().PlaySound("explosion");
            MIRIZORumbleEngine.GetInstance().RumbleController(ControllerIndex, 500f, 0.975f, new Vector2(0.9f, 0.9f));
            Health = 0;
            // The player is parked far from the arena while it waits, and its attack spheres are
            // dropped so nothing it swung can still hit.
            Teleport(new Vector3(-9999f));
            RemoveAllAttackSpheres();
            lives--;
            // Kill credit goes to the slot in lastHitBy when that slot is 0 to 3 and holds a
            // player; with no lives left, no respawn timer starts.
            if (lastHitBy >= 0 && lastHitBy <= 3)
                if (game.PlayerList[lastHitBy] != null)
                    game.PlayerList[lastHitBy].Kills++;
            if (lives > 0)
                deathTimer = DEATH_TIME;
        }
        public void Respawn(GameTime gameTime, bool tempInvincible)
        {
            // Clears the state left by a death or a fight and places the player at its
            // controller's spawn point, facing right when spawned at negative X and left
            // otherwise.
            deathTimer = 0;
            PlayerState = PlayerState.Ready;
            Velocity = Vector3.Zero;

            Weight = WEIGHT;
            lastHitByTimer = 0;
            lastHitBy = -1;
            Health = MAX_HEALTH;
            Teleport(Game1.INSTANCE.CurrentLevel.SpawnLocations[(int)ControllerIndex]);
            rotationZ = 0;

            if (Position.X < 0)
            {
                Right = true;
                rotationY = MathHelper.ToRadians(90f);
            }
            else
            {
                Right = false;
                rotationY = MathHelper.ToRadians(270f);
            }

            // update to refresh the bounding spheres
            if (gameTime != null)
                customUpdate(gameTime);

            // some characters may not want a temporary invincibility timer...
            if (tempInvincible)
            {
                invincibilityTimer = RESPAWN_INVINCIBILITY;
                ParticleFactory.getInstance().makeP_Shockwave(Position, new Vector3(100));
            }
            else
                invincibilityTimer = 0;

            // Sounds and attack tags queued before the respawn are cancelled, so none of them fire
            // afterward.
            StopAllSounds();
            ClearAttackInfo();
        }
        /// <summary>
        /// Empty hook that derived classes can override to animate a menu character;
        /// DrawMenuCharacter below is its drawing counterpart.
        /// </summary>
        public virtual void UpdateMenuCharacter(GameTime gameTime, int animation)
        {
            
        }
        public virtual void DrawMenuCharacter(Vector3 _position, float rotY_radians, Matrix view, Matrix proj)
        { }

    }
}
