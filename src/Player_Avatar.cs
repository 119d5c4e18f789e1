/*
 * Drives one fighter whose body is an avatar drawn by XNA's AvatarRenderer. It loads the signed-in
 * gamer's avatar asynchronously, or a random one, and plays keyframed clips chosen by
 * AnimationType. It also turns the animated bones into world matrices so the hurt spheres and
 * attack spheres follow the limbs. updateInput turns buffered X, Y and A presses and the left
 * stick into movement, jumps and the Attack_ methods, according to PlayerState; each Attack_
 * method spawns attack spheres, starts its clip and queues sounds. updateAnimations advances the
 * current clip, chains one-shot clips to their follow-ups and returns the player from Attacking or
 * Hurt to Ready when a clip ends, while TakeDamage pushes the player into Hurt or Flying.
 * CurrentAnimation, customAnimations, currentBoneTransforms and bonesWorldSpace are shared by
 * these steps, and loadAnimationContent must have built the table and bone list before any update
 * or draw reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CustomAvatarAnimation;

namespace Avatar_SSBM
{
    public class Player_Avatar : Player
    {
        #region Fields

        /// <summary>
        /// Length in milliseconds of the input buffer. A fresh press of X, Y or A sets its counter
        /// to this value, and updateInput counts it down in every state. A press made while an
        /// attack is still playing can therefore still fire once the player is back in Ready, if
        /// the window has not run out.
        /// </summary>
        private const int INPUT_WINDOW = 150;

        /// <summary>
        /// Remaining buffer time for X; above zero means a regular attack is wanted. It is set back
        /// to zero as soon as an attack starts, so one press never fires two attacks.
        /// </summary>
        private int desiredInput_X = 0;
        /// <summary>
        /// Same buffer for Y. updateInput checks it before X and turns it into smash attacks on the
        /// ground and air attacks otherwise.
        /// </summary>
        private int desiredInput_Y = 0;
        /// <summary>
        /// Same buffer for A. A jump uses it up together with one of jumpsRemaining.
        /// </summary>
        private int desiredInput_A = 0;

        #region Avatar Vars

        /// <summary>
        /// Renderer for the avatar. It is null until a description has been loaded, and again
        /// between UnloadAvatar and the next load, which is why the menu methods test it before
        /// use.
        /// </summary>
        public AvatarRenderer AvatarModel = null;
        /// <summary>
        /// Preset standing animation. Its bones and expression are drawn whenever
        /// currentBoneTransforms is still null, that is, before the first update in which the
        /// renderer reports Ready.
        /// </summary>
        public AvatarAnimation AvatarAnimation = null;

        /// <summary>
        /// Description the current renderer was built from; its Height feeds
        /// RefreshPlayerAttributes.
        /// </summary>
        private AvatarDescription avatarDescription;
        /// <summary>
        /// One animation slot per AnimationType value, indexed by casting the enum to int. Slots
        /// that loadAnimationContent does not fill stay null, and playAnimation refuses to switch
        /// to them.
        /// </summary>
        private IAvatarAnimation[] customAnimations;
        /// <summary>
        /// Default expression passed along with the custom bone transforms in every draw.
        /// </summary>
        private AvatarExpression customExpression = new AvatarExpression();

        /// <summary>
        /// World-space matrix of every avatar bone. BonesToWorldSpace fills it in place, and each
        /// collision sphere's customUpdate reads it. It starts as identities so the spheres have
        /// values to read before the renderer is ready.
        /// </summary>
        private List<Matrix> bonesWorldSpace;
        /// <summary>
        /// Bone transforms of the current clip after its latest update. It stays null until the
        /// renderer is first Ready.
        /// </summary>
        private IList<Matrix> currentBoneTransforms;

        #endregion

        #region Animations

        #endregion

        /// <summary>
        /// Index into customAnimations of the clip now playing. Load sets it to Idle; after that it
        /// changes only through playAnimation, which rejects empty slots, so indexing the table
        /// with it yields a loaded clip.
        /// </summary>
        private AnimationType CurrentAnimation;

        #endregion

        #region Properties

        /// <summary>
        /// Point the avatar model is translated to: Position with Y lowered by half the collision
        /// height. With Position.Y 100 and Dimensions.Y 80 this gives Y 60, and X and Z are
        /// unchanged.
        /// </summary>
        private Vector3 AvatarCenter
        {
            get { return new Vector3(Position.X, (Position.Y - (Dimensions.Y * 0.5f)), Position.Z); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///  - cstor
        /// </summary>
        public Player_Avatar(Vector3 position, Vector3 dimensions, Game1 game, PlayerIndex pIndex)
            : base(position, game.CubeModel, dimensions, game.Empty, game, pIndex)
        {
            // Preset pose used only as the draw fallback until custom bone transforms exist.
            AvatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand1);

            #region Initial Player Attributes

            // Movement tuning read by updateInput. The ACCEL values are added each update while
            // the stick is held, the DEACCEL values multiply velocity once it is released, and the
            // speed values cap or damp horizontal velocity. JUMP_POWER becomes vertical velocity
            // on a jump, and MAX_FALLSPEED is the fast-fall speed.
            HEIGHT = 80;
            WEIGHT = 7;
            WALK_SPEED = 2.25f;
            RUN_SPEED = 7.25f;
            AIR_SPEED = 6.5f;
            ACCEL_SPEED_GROUND = 0.9f;
            ACCEL_SPEED_AIR = 0.8f;
            DEACCEL_SPEED_GROUND = THUMBSTICK_THRESSHOLD_RUN;
            DEACCEL_SPEED_AIR = 0.9f;
            MAX_FALLSPEED = 8f;
            // Two jumps in total. updateInput spends jumpsRemaining one per jump, and TakeDamage
            // restores at least one.
            MAX_JUMPS = 2;
            JUMP_POWER = 18;

            #endregion

            // Starts loading the avatar of the gamer signed in on this controller, or a random
            // one. A gamer's avatar arrives later through a callback.
            RefreshPlayerInfo(false);
        }

        #endregion

        #region Private Methods

        #region Collision Spheres

        /// <summary>
        /// Creates the bounding spheres that will be used to detect collision with attack spheres in the level
        /// </summary>
        protected override void populateCollisionSpheres()
        {
            //          ID      Offset      BONE        OWNER                   GAME SPACE
            
            Col_Player.Add(new CollisionSphere_Player(11,    10,         "Head",         this, game));
            // Each sphere is tied to a named avatar bone and is positioned from bonesWorldSpace in
            // UpdateBoundingSpheres. Hip and knee bones are listed two or three times with offsets
            // 0, -15 and -30, so several spheres cover each leg; there are 17 spheres in all.
            Col_Player.Add(new CollisionSphere_Player(8,     -5,         "Neck",         this, game));
            Col_Player.Add(new CollisionSphere_Player(8,    4,          "BackLower",    this, game));
            Col_Player.Add(new CollisionSphere_Player(5,    0,          "ElbowLeft",    this, game));
            Col_Player.Add(new CollisionSphere_Player(5,    0,          "ElbowRight",   this, game));
            Col_Player.Add(new CollisionSphere_Player(5,    0,          "WristLeft",    this, game));
            Col_Player.Add(new CollisionSphere_Player(5,    0,          "WristRight",   this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    0,          "HipLeft",      this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    0,          "HipRight",     this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    -15,        "HipLeft",      this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    -15,        "HipRight",     this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    0,          "KneeLeft",     this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    0,          "KneeRight",    this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    -15,        "KneeLeft",     this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    -15,        "KneeRight",    this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    -30,        "KneeLeft",     this, game));
            Col_Player.Add(new CollisionSphere_Player(6,    -30,        "KneeRight",    this, game));
        }

        /// <summary>
        /// Turns the animation's bone transforms into world matrices. For each bone, the animated
        /// local transform is combined with the bind pose and then with the parent's world matrix,
        /// or with the renderer's World for a root bone (parent -1). Results are written into
        /// boneToUpdate in place, so the list must already hold BoneCount entries.
        /// </summary>
        private static void BonesToWorldSpace(AvatarRenderer renderer, IList<Matrix> boneTransforms, List<Matrix> boneToUpdate)
        {
            // find out how many bones there are that I can render
            int count = AvatarRenderer.BoneCount;

            IList<Matrix> bindPose = renderer.BindPose;

            IList<Matrix> currentPose = boneTransforms;

            IList<int> parentBones = renderer.ParentBones;

            // Bones are processed in index order, and a child reads its parent's entry from the
            // same list. A parent must therefore have a lower index than its children, or the
            // child combines with the parent's matrix from the previous call.
            for (int i = 0; i < count; i++)
            {
                Matrix relativeMatrix = (parentBones[i] != -1) ? boneToUpdate[parentBones[i]] : renderer.World;
                // XNA matrices compose left to right: currentPose is applied first, then bindPose,
                // then the parent's world transform.
                boneToUpdate[i] = Matrix.Multiply(Matrix.Multiply(currentPose[i], bindPose[i]), relativeMatrix);
            }
        }
        /// <summary>
        /// Calculates where the bounding spheres are in world space after any animation has been applied
        /// </summary>
        protected override void UpdateBoundingSpheres(GameTime gameTime)
        {
            #region Update based on Avi Render pose
            // The world-space bones are refreshed only once the renderer has loaded. Until then
            // the spheres keep the previous matrices, which are identities on the first updates.
            if (AvatarModel.State == AvatarRendererState.Ready)
            {
                BonesToWorldSpace(AvatarModel, currentBoneTransforms, bonesWorldSpace);
            }
            

            // update the Player_Collision Spheres
            foreach (CollisionSphere_Player sphere in Col_Player)
                sphere.customUpdate(bonesWorldSpace, gameTime);

            // update the Attack_Collision Spheres
            foreach (CollisionSphere_Attack sphere in Col_Attack)
                if (sphere.Alive)
                    sphere.customUpdate(bonesWorldSpace, gameTime);
            #endregion
        }

        #endregion

        #region Physics Implementations

        /// <summary>
        /// Sets vertical speed straight to JUMP_POWER (18), replacing any fall speed, so an air
        /// jump gives the same lift as a ground jump. The jump clip starts only from Ready, so a
        /// jump taken during an attack leaves the attack clip running.
        /// </summary>
        protected override void Jump()
        {
            velocity.Y = JUMP_POWER;
            if (PlayerState == PlayerState.Ready)
                playAnimation(AnimationType.Jump);
        }

        #endregion

        #region Ground Attack Implementations

        #region Non-Directional
        /// <summary>
        /// Spawns one attack sphere, then cuts horizontal speed to a quarter, so a speed of 6
        /// becomes 1.5.
        /// </summary>
        protected override void Attack_A()
        {
            //            life   Coll         bone    damage   kb   kbGrowth  kbBase   direction      viz      tag            dependency
            AddAttackSphere(12,     2,      "SpecialLeft",     4,    10,     0,       10,      new Vector2(0.2f, 1.5f),         10,      "A");

            velocity.X *= 0.25f;
            // playAnimation calls StopAllSounds when it switches clips. Every attack therefore
            // starts its clip before queuing its sounds, so the stop runs first.
            playAnimation(AnimationType.Attack_A);
            QueueSound("swoosh", 33);
        }

        #endregion
        #region Tilt Attacks


        /// <summary>
        /// Sets horizontal speed to RUN_SPEED + 5 (12.25) in the facing direction, overriding the
        /// current speed. It then spawns two spheres on opposite toes and queues two sounds.
        /// </summary>
        protected override void Attack_Dash()
        {
            if (Right)
                velocity.X = RUN_SPEED + 5;
            else
                velocity.X = -(RUN_SPEED + 5);

            //             life   Coll         bone   damage  kb  kbGrowth   baseKB  direction                     viz      tag             dependency
            AddAttackSphere(13,     2,        "ToeLeft",    3,    10,     6,       8,     new Vector2(0.75f, 1.25f),       10,      "Dash1");
            AddAttackSphere(15,     2,        "ToeRight",   3,    10,     18,      8,     new Vector2(1.25f, 1.25f),       10,      "Dash2");

            playAnimation(AnimationType.Attack_Dash);
            QueueSound("swoosh", 66);
            QueueSound("swoosh", 264);
        }
        /// <summary>
        /// Faces the way the stick points (zero or negative X faces left), adds 4 of speed that
        /// way, then multiplies the result by 0.25. From rest facing right, velocity.X becomes 4
        /// and then 1; from 6 it becomes 10 and then 2.5.
        /// </summary>
        protected override void Attack_FTilt()
        {
            if (gps.ThumbSticks.Left.X > 0)
                Right = true;
            else
                Right = false;

            if (Right)
                velocity.X += 4;
            else
                velocity.X -= 4;


            //             life   Coll         bone    damage  kb  kbGrowth   baseKB  direction                     viz      tag             dependency
            AddAttackSphere(14,     2,     "ToeRight",    8,    10,     2,       9,     new Vector2(1.5f, 1.25f),        10,      "FTilt");


            velocity.X *= 0.25f;

            playAnimation(AnimationType.Attack_FTilt);
            QueueSound("swoosh", 33);
        }
        /// <summary>
        /// Neither this move nor the smashes change velocity. The Attacking branch of updateInput
        /// applies ground friction while they play.
        /// </summary>
        protected override void Attack_UTilt()
        {
            //             life   Coll         bone    damage  kb  kbGrowth   baseKB  direction                     viz      tag             dependency
            AddAttackSphere(14,     2,     "SpecialLeft",    9,    10,     3,       9,     new Vector2(0.2f, 3f),          10,      "UTilt");

            playAnimation(AnimationType.Attack_UTilt);
            QueueSound("swoosh", 66);
        }
        /// <summary>
        /// Adds 6 of speed toward the current facing without turning. The Attacking branch then
        /// damps it by 0.65 per update on the ground.
        /// </summary>
        protected override void Attack_DTilt()
        {
            if (Right)
                velocity.X += 6;
            else
                velocity.X -= 6;

            //             life   Coll         bone    damage  kb  kbGrowth   baseKB  direction                     viz      tag             dependency
            AddAttackSphere(14,     2,     "ToeLeft",    7,    10,     4,       12,     new Vector2(0.75f, 2.25f),       10,      "DTilt");

            playAnimation(AnimationType.Attack_DTilt);
            QueueSound("swoosh", 66);
        }

        #endregion
        #region Smash Attacks

        /// <summary>
        /// Turns only when the stick is pushed beyond 0.05 in length. A neutral stick, which
        /// updateInput also maps to this smash on the ground, therefore keeps the current facing.
        /// </summary>
        protected override void Attack_FSmash()
        {
            
            if (gps.ThumbSticks.Left.Length() > 0.05)
            {
                if (gps.ThumbSticks.Left.X > 0)
                    Right = true;
                else
                    Right = false;
            }

            //             life   Coll        bone      damage  kb    kbGrowthKnockBase   direction                     viz           tag         dependancy
            AddAttackSphere(16,     2,     "SpecialLeft",   12,     10,     21,      10,     new Vector2(2.5f, 1.25f),       60,        "FSmash");

            playAnimation(AnimationType.Attack_FSmash);
            QueueSound("swoosh", 330);
        }
        protected override void Attack_USmash()
        {
            //             life   Coll        bone      damage  kb    kbGrowthKnockBase   direction                     viz           tag         dependancy
            AddAttackSphere(16,     2,     "SpecialLeft",   14,     10,     22,      10,     new Vector2(0.75f, 4f),         75,        "USmash");

            playAnimation(AnimationType.Attack_USmash);
            QueueSound("swoosh", 330);
        }

        /// <summary>
        /// Two spheres on the same bone with mirrored horizontal direction values (-2.5 and 2.5),
        /// and a sound queued for each.
        /// </summary>
        protected override void Attack_DSmash()
        {
            //             life   Coll        bone      damage  kb    kbGrowthKnockBase   direction                     viz           tag         dependancy
            AddAttackSphere(16,     2,     "ToeRight",   9,     10,     14,      10,     new Vector2(-2.5f, 2f),         40,        "DSmash1");
            AddAttackSphere(16,     2,     "ToeRight",   9,     10,     30,      10,     new Vector2(2.5f, 2f),          50,        "DSmash2");


            playAnimation(AnimationType.Attack_DSmash);
            QueueSound("swoosh", 231);
            QueueSound("swoosh", 462);
        }

        #endregion

        #endregion
        #region Air Attack Implementations

        /// <summary>
        /// Twelve spheres in three groups of four. The Neck group and the Root group at -15 deal
        /// damage 1; the Root group at -55 deals 2 or 3. Within each group the tags NAir1 to NAir4
        /// and the kbGrowth column step through 3, 10, 17 and 24, while the X direction alternates
        /// sign. updateInput slows the fall by 0.75 per update while any of them is active.
        /// </summary>
        protected override void Attack_NAir()
        {
            //             life   Coll       bone      damage  kb    kbGrowth   baseKB  direction                     viz           tag             dependency
            AddAttackSphere(22,     2,     "Neck",    1,       10,     3,       4,     new Vector2(0.25f, 0.5f),        0,        "NAir1");
            AddAttackSphere(22,     2,     "Neck",    1,       10,    10,       4,     new Vector2(-0.25f, 0.5f),       0,        "NAir2");
            AddAttackSphere(22,     2,     "Neck",    1,       10,    17,       4,     new Vector2(0.25f, 0.5f),        0,        "NAir3");
            AddAttackSphere(22,     2,     "Neck",    1,       10,    24,       4,     new Vector2(-0.25f, 0.5f),       0,        "NAir4");

            //             life   Coll       bone      damage  kb    kbGrowth   baseKB  direction                     viz           tag             dependency
            AddAttackSphere(20,     -15,     "Root",    1,       10,     3,       4,     new Vector2(0.5f, 0.75f),        0,        "NAir1");
            AddAttackSphere(20,     -15,     "Root",    1,       10,    10,       4,     new Vector2(-0.5f, 0.75f),       0,        "NAir2");
            AddAttackSphere(20,     -15,     "Root",    1,       10,    17,       4,     new Vector2(0.5f, 0.75f),        0,        "NAir3");
            AddAttackSphere(20,     -15,     "Root",    1,       10,    24,       4,     new Vector2(-0.5f, 0.75f),       0,        "NAir4");

            //             life   Coll       bone      damage  kb    kbGrowth   baseKB  direction                     viz           tag             dependency
            AddAttackSphere(18,     -55,     "Root",    2,       10,     3,       4,     new Vector2(0.75f, 1f),         10,        "NAir1");
            AddAttackSphere(18,     -55,     "Root",    2,       10,    10,       4,     new Vector2(-0.75f, 1f),        10,        "NAir2");
            AddAttackSphere(18,     -55,     "Root",    3,       10,    17,       4,     new Vector2(0.75f, 1f),         10,        "NAir3");
            AddAttackSphere(18,     -55,     "Root",    3,       10,    24,       4,     new Vector2(-0.75f, 1f),        10,        "NAir4");

            playAnimation(AnimationType.Attack_NAir);
            QueueSound("swoosh", 33);
            QueueSound("swoosh", 165);
            QueueSound("swoosh", 330);
        }
        /// <summary>
        /// Aerials do not change velocity themselves. Drift and the speed cap come from the
        /// Attacking branch of updateInput, and landing removes their spheres.
        /// </summary>
        protected override void Attack_FAir()
        {
            //             life     Coll      bone    damage   kb  kbGrowth   baseKB  direction                     viz           tag             dependency
            AddAttackSphere(14,     2,     "ToeLeft",    7,      10,     3,       13,    new Vector2(2f, 1.5f),         20,        "FAir");

            playAnimation(AnimationType.Attack_FAir);
            QueueSound("swoosh", 33);
        }
        protected override void Attack_BAir()
        {
            //             life     Coll      bone    damage   kb  kbGrowth   baseKB  direction                     viz           tag             dependency
            AddAttackSphere(13,     2,     "ToeLeft",    10,      10,    8,       10,    new Vector2(-2.5f, 1f),        30,        "BAir");

            playAnimation(AnimationType.Attack_BAir);
            QueueSound("swoosh", 99);
        }
        protected override void Attack_UAir()
        {
            //             life     Coll      bone    damage   kb  kbGrowth   baseKB  direction                     viz           tag             dependency
            AddAttackSphere(13,     2,     "ToeLeft",    8,      10,     8,       8,     new Vector2(0.75f, 2.75f),     15,        "UAir");

            playAnimation(AnimationType.Attack_UAir);
            QueueSound("swoosh", 99);
        }
        /// <summary>
        /// Its direction has a negative Y (-4.5), the only downward direction among the attacks
        /// here.
        /// </summary>
        protected override void Attack_DAir()
        {
            //             life     Coll         bone    damage   kb  kbGrowth   baseKB  direction                     viz           tag             dependency
            AddAttackSphere(17,     0,     "SpecialRight",    14,      10,    23,       7,    new Vector2(0.5f, -4.5f),      50,        "DAir");

            playAnimation(AnimationType.Attack_DAir);
            QueueSound("swoosh", 363);
        }

        #endregion

        #region Animations

        /// <summary>
        /// Builds the 26-slot animation table and the bone list. It must run before any clip
        /// update, bone conversion or draw that reads them. Each clip is loaded through the content
        /// pipeline and wrapped in a CustomAvatarAnimationPlayer; Victory and Defeat use built-in
        /// presets instead. A missing asset makes Content.Load throw rather than leave its slot
        /// empty.
        /// </summary>
        protected override void loadAnimationContent()
        {
            customAnimations = new IAvatarAnimation[26];

            // Capacity alone creates no entries, so the list is filled with BoneCount identities.
            // BonesToWorldSpace writes by index and would throw on a shorter list.
            bonesWorldSpace = new List<Matrix>(AvatarRenderer.BoneCount);

            // use the bind pose for the first world space calc
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
                bonesWorldSpace.Add(Matrix.Identity);


            // create the custom animations
            {
                // data is reused for each clip; every Load replaces it before a player is built
                // from it.
                CustomAvatarAnimationData data = null;

                // Idle
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Idle");
                customAnimations[(int)AnimationType.Idle] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Walk
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Walk");
                customAnimations[(int)AnimationType.Walk] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Run
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Run");
                customAnimations[(int)AnimationType.Run] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Jump
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Jump");
                customAnimations[(int)AnimationType.Jump] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // MidAir
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/MidAir");
                customAnimations[(int)AnimationType.MidAir] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // PreFall
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/PreFall");
                customAnimations[(int)AnimationType.PreFall] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Fall
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Fall");
                customAnimations[(int)AnimationType.Fall] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Land
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Land");
                customAnimations[(int)AnimationType.Land] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Hurt1
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Hurt1");
                customAnimations[(int)AnimationType.Hurt1] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Hurt2
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Hurt2");
                customAnimations[(int)AnimationType.Hurt2] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Flying
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Flying");
                customAnimations[(int)AnimationType.Flying] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);

                // Attack_A
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_A");
                customAnimations[(int)AnimationType.Attack_A] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_FTilt
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_FTilt");
                customAnimations[(int)AnimationType.Attack_FTilt] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_Dash
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_Dash");
                customAnimations[(int)AnimationType.Attack_Dash] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_FSmash
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_FSmash");
                customAnimations[(int)AnimationType.Attack_FSmash] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_UTilt
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_UTilt");
                customAnimations[(int)AnimationType.Attack_UTilt] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_DTilt
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_DTilt");
                customAnimations[(int)AnimationType.Attack_DTilt] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_NAir
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_NAir");
                customAnimations[(int)AnimationType.Attack_NAir] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_FAir
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_FAir");
                customAnimations[(int)AnimationType.Attack_FAir] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_DAir
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_DAir");
                customAnimations[(int)AnimationType.Attack_DAir] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_BAir
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_BAir");
                customAnimations[(int)AnimationType.Attack_BAir] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_UAir
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_UAir");
                customAnimations[(int)AnimationType.Attack_UAir] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_USmash
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_USmash");
                customAnimations[(int)AnimationType.Attack_USmash] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);
                // Attack_DSmash
                data = game.Content.Load<CustomAvatarAnimationData>("Models/Players/Avatar/Attack_DSmash");
                customAnimations[(int)AnimationType.Attack_DSmash] = new CustomAvatarAnimationPlayer(data.Name, data.Length, data.Keyframes, data.ExpressionKeyframes);


                // Fallback animations
                customAnimations[(int)AnimationType.Victory] = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
                customAnimations[(int)AnimationType.Defeat] = new AvatarAnimation(AvatarAnimationPreset.MaleCry);
            }

            // Idle is set directly rather than through playAnimation, so its position is not
            // rewound and no sounds are stopped.
            CurrentAnimation = AnimationType.Idle;
        }
        /// <summary>
        /// Begin playing the desired animation from its start
        /// </summary>
        protected override void playAnimation(AnimationType animType)
        {
            // Asking for the clip already playing returns at once, so code that requests Run or
            // Fall on every update does not restart it. To replay the same clip, the current one
            // must change first. Empty slots are ignored and the current clip keeps running.
            int desiredAnim = (int)animType;

            if ((int)CurrentAnimation == desiredAnim)
                return;

            if (customAnimations[desiredAnim] == null)
                return;

            // Rewinds the new clip. A clip keeps its old position while it is not current, so this
            // makes every switch start from the beginning.
            customAnimations[desiredAnim].CurrentPosition = TimeSpan.Zero;
            CurrentAnimation = animType;
            StopAllSounds();
        }
        /// <summary>
        /// Update the animation and some other things
        /// </summary>
        /// <param name="gameTime">Time</param>
        protected override void updateAnimations(GameTime gameTime)
        {
            // Model matrix: scale 60, rotate about Y by -rotationY, rotate about Z by rotationZ
            // (set while Flying), then move to AvatarCenter. The order matters because XNA applies
            // the leftmost matrix first.
            AvatarModel.World = Matrix.CreateScale(60) * Matrix.CreateRotationY(-rotationY) 
                                * Matrix.CreateRotationZ(rotationZ) * Matrix.CreateTranslation(AvatarCenter);

            AvatarModel.Projection = Game1.Camera.ProjectionMatrix;
            AvatarModel.View = Game1.Camera.ViewMatrix;


            // Level lighting is copied from the X, Y and Z components of the level's colours and
            // direction on every update, so a level change shows on the next update.
            AvatarModel.AmbientLightColor = new Vector3(game.CurrentLevel.Lighting_AmbientColour.X, game.CurrentLevel.Lighting_AmbientColour.Y, game.CurrentLevel.Lighting_AmbientColour.Z);
            AvatarModel.LightColor = new Vector3(game.CurrentLevel.Lighting_DiffuseColour.X, game.CurrentLevel.Lighting_DiffuseColour.Y, game.CurrentLevel.Lighting_DiffuseColour.Z);
            AvatarModel.LightDirection = new Vector3(game.CurrentLevel.Lighting_DiffuseDirection.X, game.CurrentLevel.Lighting_DiffuseDirection.Y, game.CurrentLevel.Lighting_DiffuseDirection.Z);

            // see if the anim has ended..
            bool animEnded = ((customAnimations[(int)CurrentAnimation].CurrentPosition + gameTime.ElapsedGameTime) >= customAnimations[(int)CurrentAnimation].Length);
            // animEnded is true when this update's elapsed time would carry the clip to or past
            // its Length, so the transition happens on the update that finishes it. With position
            // 0.98 s, elapsed 0.0167 s and Length 1 s the sum is 0.9967, so the clip has not
            // ended; one update later it has.
            if (animEnded)
            {
                // Whatever clip ends frees the player only from Attacking and Hurt. Flying and any
                // other state stay as they are, and the Flying clip has no transition below.
                if (PlayerState == PlayerState.Attacking)
                    PlayerState = PlayerState.Ready;
                if (PlayerState == PlayerState.Hurt)
                    PlayerState = PlayerState.Ready;

                // One-shot clips chain to a follow-up: Jump to MidAir, PreFall to Fall, Land and
                // ground attacks to Idle, aerials to Fall, and hurt clips to Idle or Fall
                // depending on onGround. Idle, Walk, Run, MidAir, Fall and Flying have no case, so
                // they stay current.
                switch (CurrentAnimation)
                {
                    // straight transitions
                    case AnimationType.Jump: playAnimation(AnimationType.MidAir); break;
                    case AnimationType.PreFall: playAnimation(AnimationType.Fall); break;
                    case AnimationType.Land: playAnimation(AnimationType.Idle); break;
                    case AnimationType.Attack_A: playAnimation(AnimationType.Idle); break;
                    case AnimationType.Attack_FTilt: playAnimation(AnimationType.Idle); break;
                    case AnimationType.Attack_UTilt: playAnimation(AnimationType.Idle); break;
                    case AnimationType.Attack_DTilt: playAnimation(AnimationType.Idle); break;
                    case AnimationType.Attack_Dash: playAnimation(AnimationType.Idle); break;
                    case AnimationType.Attack_FSmash: playAnimation(AnimationType.Idle); break;
                    case AnimationType.Attack_USmash: playAnimation(AnimationType.Idle); break;
                    case AnimationType.Attack_DSmash: playAnimation(AnimationType.Idle); break;
                    case AnimationType.Attack_NAir: playAnimation(AnimationType.Fall); break;
                    case AnimationType.Attack_BAir: playAnimation(AnimationType.Fall); break;
                    case AnimationType.Attack_UAir: playAnimation(AnimationType.Fall); break;
                    case AnimationType.Attack_FAir: playAnimation(AnimationType.Fall); break;
                    case AnimationType.Attack_DAir: playAnimation(AnimationType.Fall); break;

                    case AnimationType.Hurt1: 
                        if(onGround)
                            playAnimation(AnimationType.Idle); 
                        else
                            playAnimation(AnimationType.Fall); 
                    break;
                    case AnimationType.Hurt2: 
                        if(onGround)
                            playAnimation(AnimationType.Idle); 
                        else
                            playAnimation(AnimationType.Fall); 
                    break;
                }
            }

            // update avatar
            if (AvatarModel.State == AvatarRendererState.Ready)
            {
                // The clip advances only while the renderer is Ready. Until then, clip positions
                // and currentBoneTransforms stay frozen while the avatar loads.
                customAnimations[(int)CurrentAnimation].Update(gameTime.ElapsedGameTime, true);
                currentBoneTransforms = customAnimations[(int)CurrentAnimation].BoneTransforms;
            }

        }

        #endregion

        public override void customUpdate(GameTime gameTime)
        {
            base.customUpdate(gameTime);
        }

        /// <summary>
        /// Updates keystates and runs along the animation timeline
        /// </summary>
        /// <param name="gameTime">Time</param>
        protected override void updateInput(GameTime gameTime)
        {
            #region Desired Input Updates

            // attack_x
            if (gps.Buttons.X == ButtonState.Pressed && pgps.Buttons.X != ButtonState.Pressed)
                desiredInput_X = INPUT_WINDOW;
            // A press counts only on the update where gps shows Pressed and pgps does not, so
            // holding a button does not refresh its buffer. Each counter then drops by this
            // update's elapsed milliseconds and is clamped at zero. At 16 ms per update, 150
            // becomes 134 in the same update and stays above zero for nine updates (6 - 16 = -10,
            // then clamped to 0). ElapsedGameTime.Milliseconds is only the millisecond component,
            // so an update of one second or more subtracts less than it lasted.
            if (desiredInput_X > 0)
                desiredInput_X -= gameTime.ElapsedGameTime.Milliseconds;
            if (desiredInput_X < 0)
                desiredInput_X = 0;
            // attack_y
            if (gps.Buttons.Y == ButtonState.Pressed && pgps.Buttons.Y != ButtonState.Pressed)
                desiredInput_Y = INPUT_WINDOW;
            if (desiredInput_Y > 0)
                desiredInput_Y -= gameTime.ElapsedGameTime.Milliseconds;
            if (desiredInput_Y < 0)
                desiredInput_Y = 0;
            // jump_A
            if (gps.Buttons.A == ButtonState.Pressed && pgps.Buttons.A != ButtonState.Pressed)
                desiredInput_A = INPUT_WINDOW;
            if (desiredInput_A > 0)
                desiredInput_A -= gameTime.ElapsedGameTime.Milliseconds;
            if (desiredInput_A < 0)
                desiredInput_A = 0;

            #endregion

            #region Player State Updates

            // Only Ready reads the stick for walking and running, starts attacks and runs the clip
            // checks. An attack started here returns at once, skipping the jump, speed limits,
            // pass-through and the fast-fall line for that update.
            if (PlayerState == PlayerState.Ready)
            {
                #region Horizontal Movements
                if (onGround)
                {
                    // Beyond the walk threshold the stick turns the player and accelerates by 0.9
                    // per update. Beyond the run threshold the clip is Run instead of Walk, and
                    // that choice later decides whether speed is hard-capped at WALK_SPEED or
                    // damped above RUN_SPEED.
                    if (Math.Abs(gps.ThumbSticks.Left.X) > THUMBSTICK_THRESSHOLD_WALK)
                    {
                        if (Math.Abs(gps.ThumbSticks.Left.X) > THUMBSTICK_THRESSHOLD_RUN)
                            playAnimation(AnimationType.Run);
                        else
                            playAnimation(AnimationType.Walk);

                        if (gps.ThumbSticks.Left.X > 0)
                        {
                            Right = true;
                            velocity.X += ACCEL_SPEED_GROUND;
                        }
                        else
                        {
                            Right = false;
                            velocity.X -= ACCEL_SPEED_GROUND;
                        }
                    }
                    else
                    {
                        // With the stick near centre, speed is multiplied by DEACCEL_SPEED_GROUND
                        // every update. Idle is requested unless Idle or Land is already playing,
                        // so a landing clip is not cut short.
                        velocity.X *= DEACCEL_SPEED_GROUND;

                        if (CurrentAnimation != AnimationType.Idle && CurrentAnimation != AnimationType.Land)
                            playAnimation(AnimationType.Idle);
                    }
                }
                else
                {
                    // In the air the stick adds or subtracts 0.8 per update without turning the
                    // player. Facing changes only on the ground, in FTilt and FSmash, and in
                    // TakeDamage.
                    if (Math.Abs(gps.ThumbSticks.Left.X) > THUMBSTICK_THRESSHOLD_WALK)
                    {
                        if (gps.ThumbSticks.Left.X > 0)
                            velocity.X += ACCEL_SPEED_AIR;
                        else
                            velocity.X -= ACCEL_SPEED_AIR;
                    }
                    else
                    {
                        // A centred stick in the air multiplies speed by 0.9 per update: 6 becomes
                        // 5.4, then 4.86.
                        velocity.X *= DEACCEL_SPEED_AIR;
                    }
                }
                #endregion
                #region Attack Handler

                // AttackDownwards
                if (desiredInput_Y > 0)
                {

                    // Y is checked before X, so when both are buffered the Y attack wins and X
                    // keeps counting down. On the ground, a stick inside the attack threshold or
                    // held mostly sideways gives the forward smash, and mostly up or down gives
                    // the up or down smash. When |X| equals |Y| it counts as sideways.
                    if (onGround)
                    {

                        if (gps.ThumbSticks.Left.Length() < THUMBSTICK_THRESSHOLD_ATTACK)       // Forward Smash
                            Attack_FSmash();
                        else if (Math.Abs(gps.ThumbSticks.Left.Y) > Math.Abs(gps.ThumbSticks.Left.X))
                        {
                            if (gps.ThumbSticks.Left.Y > 0) // Up Smash
                                Attack_USmash();
                            else                            // Down Smash
                                Attack_DSmash();
                        }
                        else
                            Attack_FSmash();
                    }
                    else
                    {
                        // A stick inside the threshold gives NAir; otherwise the dominant axis
                        // decides, and equal axes count as vertical here. A sideways push gives
                        // FAir when it matches Right and BAir when it is opposite: with Right
                        // false and the stick at X -0.9, Y 0.2 the result is FAir. The X branch
                        // below repeats the same choice.
                        if (gps.ThumbSticks.Left.Length() > THUMBSTICK_THRESSHOLD_ATTACK)
                        {

                            if (Math.Abs(gps.ThumbSticks.Left.X) > Math.Abs(gps.ThumbSticks.Left.Y))    // Forward/Back Air
                            {
                                if (gps.ThumbSticks.Left.X > 0)
                                {
                                    if (Right)
                                        Attack_FAir();
                                    else
                                        Attack_BAir();
                                }
                                else
                                {
                                    if (Right)
                                        Attack_BAir();
                                    else
                                        Attack_FAir();
                                }
                            }
                            else
                            {
                                if (gps.ThumbSticks.Left.Y > 0)
                                    Attack_UAir();
                                else
                                    Attack_DAir();
                            }
                        }
                        else
                            Attack_NAir();
                    }


                    // The buffer is cleared and Attacking set after the attack method runs.
                    // updateAnimations puts the player back in Ready when the clip ends.
                    desiredInput_Y = 0;
                    PlayerState = PlayerState.Attacking;
                    return;
                }

                // Attack Regular
                if (desiredInput_X > 0)
                {
                    if (onGround)
                    {
                        // A ground X press while moving faster than RUN_SPEED - 1 (6.25) gives the
                        // dash attack whatever the stick says. Otherwise the tilts follow the
                        // stick, with equal axes going to the up or down tilt, and a centred stick
                        // gives Attack_A.
                        if (Math.Abs(Velocity.X) > (RUN_SPEED - 1))                                         // Dash Attack
                            Attack_Dash();
                        else if (gps.ThumbSticks.Left.Length() > THUMBSTICK_THRESSHOLD_ATTACK)              // Tilt Attack
                        {
                            if (Math.Abs(gps.ThumbSticks.Left.X) > Math.Abs(gps.ThumbSticks.Left.Y))        // Forward Tilt
                                Attack_FTilt();
                            else
                            {
                                if (gps.ThumbSticks.Left.Y > 0) // Up Tilt
                                    Attack_UTilt();
                                else                            // Down Tilt
                                    Attack_DTilt();
                            }
                        }
                        else
                            Attack_A();
                    }
                    else
                    {
                        if (gps.ThumbSticks.Left.Length() > THUMBSTICK_THRESSHOLD_ATTACK)
                        {

                            if (Math.Abs(gps.ThumbSticks.Left.X) > Math.Abs(gps.ThumbSticks.Left.Y))    // Forward/Back Air
                            {
                                if (gps.ThumbSticks.Left.X > 0)
                                {
                                    if (Right)
                                        Attack_FAir();
                                    else
                                        Attack_BAir();
                                }
                                else
                                {
                                    if (Right)
                                        Attack_BAir();
                                    else
                                        Attack_FAir();
                                }
                            }
                            else
                            {
                                if (gps.ThumbSticks.Left.Y > 0)
                                    Attack_UAir();
                                else
                                    Attack_DAir();
                            }
                        }
                        else
                            Attack_NAir();
                    }

                    desiredInput_X = 0;
                    PlayerState = PlayerState.Attacking;
                    return;
                }
                #endregion
                #region Jump Handler


                // A buffered A jumps only while jumps remain. In the air, a stick beyond the run
                // threshold sets horizontal speed straight to plus or minus AIR_SPEED (6.5), so a
                // double jump can reverse direction at once.
                if (desiredInput_A > 0 && jumpsRemaining > 0)
                {
                    --jumpsRemaining;
                    desiredInput_A = 0;

                    Jump();
                    if (!onGround && Math.Abs(gps.ThumbSticks.Left.X) > THUMBSTICK_THRESSHOLD_RUN)
                    {
                        if (gps.ThumbSticks.Left.X > 0)
                            velocity.X = AIR_SPEED;
                        else
                            velocity.X = -AIR_SPEED;
                    }
                }
                #endregion
                #region Air/Other Animation Checkers
                // Need To Check if has Ended + Movement State then
                if (!onGround)
                {
                    // Leaving the ground while already moving down goes straight to Fall.
                    // Otherwise rising requests Jump unless MidAir is playing, and falling
                    // requests PreFall unless Fall is playing. Requests for the clip already
                    // current are ignored, so Jump to MidAir and PreFall to Fall chain through
                    // updateAnimations.
                    if (previousOnGround && Velocity.Y < 0)
                        playAnimation(AnimationType.Fall);
                    else
                    {
                        if (Velocity.Y > 0 && CurrentAnimation != AnimationType.MidAir)
                            playAnimation(AnimationType.Jump);
                        else if (Velocity.Y < 0 && CurrentAnimation != AnimationType.Fall)
                            playAnimation(AnimationType.PreFall);
                    }
                }
                else
                {
                    // Touching down after being airborne starts Land. This edge test relies on
                    // previousOnGround holding the previous update's value.
                    if (!previousOnGround)
                        playAnimation(AnimationType.Land);
                }


                // Releasing A while still rising faster than 35% of JUMP_POWER (6.3) halves
                // vertical speed, giving a shorter hop. A release at 12 gives 6, which is below
                // the threshold, so it is not halved again.
                if (gps.Buttons.A != ButtonState.Pressed && pgps.Buttons.A == ButtonState.Pressed && velocity.Y > (JUMP_POWER * 0.35f))
                    velocity.Y *= 0.5f;
                #endregion
                #region Speed Limiting

                // Walk is hard-capped at plus or minus 2.25. Above RUN_SPEED on the ground, or
                // above AIR_SPEED in the air, speed is only damped by 0.875 per update: 9 becomes
                // 7.875 and then 6.89.
                if (onGround)
                {
                    if (CurrentAnimation == AnimationType.Walk)
                    {
                        if (velocity.X > WALK_SPEED)
                            velocity.X = WALK_SPEED;
                        else if (velocity.X < -WALK_SPEED)
                            velocity.X = -WALK_SPEED;
                    }
                    else
                    {
                        if (Math.Abs(velocity.X) > RUN_SPEED)
                            velocity.X *= 0.875f;
                    }
                }
                else
                {
                    if (Math.Abs(velocity.X) > AIR_SPEED)
                        velocity.X *= 0.875f;
                }


                // A down smash of the stick on the ground lets the player drop through platforms
                // for PASSTHRU_TIME milliseconds.
                if (onGround && SmashEvent == SmashDirection.Down)
                {
                    PassThru = true;
                    passThruTimer = PASSTHRU_TIME;
                }
                #endregion
            }
            else if (PlayerState == PlayerState.Attacking)
            {

                #region Horizontal Movement
                // Touching down during an attack cancels it: Land starts and all attack spheres
                // are removed, while the state stays Attacking until Land ends. Ground friction is
                // 0.65 per update, or 0.92 for the dash attack and Land. A 12.25 dash keeps 11.27
                // after one update, while a tilt's 6 drops to 3.9.
                if (onGround)
                {
                    if (!previousOnGround)
                    {
                        PlayerState = PlayerState.Attacking;
                        playAnimation(AnimationType.Land);
                        RemoveAllAttackSpheres();
                    }

                    if (CurrentAnimation != AnimationType.Attack_Dash && CurrentAnimation != AnimationType.Land)
                        velocity.X *= 0.65f;
                    else
                        velocity.X *= 0.92f;
                }
                else
                {
                    // SPECIAL CASE: slow the fall while the neutral air attack is active
                    if (CurrentAnimation == AnimationType.Attack_NAir && velocity.Y < 0 && GetActiveAttackSpheres().Count > 0)
                        velocity.Y *= 0.75f;

                    #region Jump Handler

                    // Air jumps stay available during attacks, with the same buffer and
                    // jumpsRemaining. Jump leaves the attack clip running because the state is not
                    // Ready.
                    if (desiredInput_A > 0 && jumpsRemaining > 0)
                    {
                        --jumpsRemaining;
                        desiredInput_A = 0;

                        Jump();
                        if (!onGround && Math.Abs(gps.ThumbSticks.Left.X) > THUMBSTICK_THRESSHOLD_RUN)
                        {
                            if (gps.ThumbSticks.Left.X > 0)
                                velocity.X = AIR_SPEED;
                            else
                                velocity.X = -AIR_SPEED;
                        }
                    }
                    #endregion

                    // Air drift during attacks works as in Ready, but the result is clamped hard
                    // at plus or minus AIR_SPEED instead of damped.
                    if (Math.Abs(gps.ThumbSticks.Left.X) > THUMBSTICK_THRESSHOLD_WALK)
                    {
                        if (gps.ThumbSticks.Left.X > 0)
                            velocity.X += ACCEL_SPEED_AIR;
                        else
                            velocity.X -= ACCEL_SPEED_AIR;
                    }
                    else
                    {
                        velocity.X *= DEACCEL_SPEED_AIR;
                    }

                    if (velocity.X > AIR_SPEED)
                        velocity.X = AIR_SPEED;
                    else if (velocity.X < -AIR_SPEED)
                        velocity.X = -AIR_SPEED;

                }
                #endregion
                #region Jump Height Limiting
                // Same short-hop rule as in Ready, so releasing A during a rising aerial still
                // halves the climb.
                if (gps.Buttons.A != ButtonState.Pressed && pgps.Buttons.A == ButtonState.Pressed && velocity.Y > (JUMP_POWER * 0.35f))
                    velocity.Y *= 0.5f;
                #endregion

            }
            else if (PlayerState == PlayerState.Hurt)
            {
                // While hurt, the stick moves position directly by 1.5 per update in the pushed
                // direction, leaving velocity and facing unchanged.
                if (Math.Abs(gps.ThumbSticks.Left.X) > THUMBSTICK_THRESSHOLD_WALK)
                {
                    if (gps.ThumbSticks.Left.X > 0)
                        position.X += 1.5f;
                    else
                        position.X -= 1.5f;
                }

            }
            else if (PlayerState == PlayerState.Shield)
            {

            }
            else if (PlayerState == PlayerState.Flying)
            {
                // Weight is held at half of WEIGHT (3.5). The body is rolled to the velocity's
                // direction plus 180 degrees through rotationZ, which updateAnimations puts into
                // the world matrix.
                Weight = WEIGHT * 0.5f;
                rotationZ = Entity3D.Vector2ToRadians(new Vector2(Velocity.X, Velocity.Y)) + MathHelper.ToRadians(180);
            }


            // Fast fall: in every state, including Ready when no attack started this update, a
            // downward stick smash while falling sets vertical speed to -MAX_FALLSPEED (-8).
            if (velocity.Y < 0 && SmashEvent == SmashDirection.Down)
                velocity.Y = -MAX_FALLSPEED;
            #endregion
        }

        /// <summary>
        /// Draws nothing while out of lives or while deathTimer runs. It uses the custom clip's
        /// bones once any exist and the preset stand pose otherwise; in Debug mode it also draws
        /// the collision spheres and the cube collision box at Position.
        /// </summary>
        public override void customDraw()
        {
            // don't draw if dead/respawning
            if (Lives <= 0 || deathTimer > 0)
                return;


            #region Render Render Pose

            // draw the avi
            if (currentBoneTransforms != null)
                AvatarModel.Draw(currentBoneTransforms, customExpression);
            else
                AvatarModel.Draw(AvatarAnimation.BoneTransforms, AvatarAnimation.Expression);
            #endregion

            #region Draw HitBoxs
            if (Game1.Debug)
            {
                DrawBoundingSpheres();
                game.DrawCollisionModel(game.CubeModel, Position, Dimensions, Color.White);
            }
            #endregion
        }

        /// <summary>
        /// Peek into the current player state and grab their avatar (or random!)
        /// </summary>
        public void RefreshPlayerInfo(bool forceRandom)
        {
            // The old renderer is disposed first, so AvatarModel stays null until a new one is
            // built. With a signed-in gamer the description is requested asynchronously and
            // LoadAvatarDescription finishes the load later. With no gamer, or with forceRandom, a
            // random avatar is built at once and the gamer picture is cleared.
            UnloadAvatar();

            SignedInGamer gamer = Gamer.SignedInGamers[ControllerIndex];
            if (gamer != null && !forceRandom)
            {
                AvatarDescription.BeginGetFromGamer(gamer, LoadAvatarDescription, null);
            }
            else
            {
                LoadRandomAvatar();
                PlayerPic = null;
            }
        }

        /// <summary>
        /// Pull 
        /// </summary>
        public void LoadGamerPic()
        {
            // Reads the signed-in gamer's profile picture into a texture, disposing the stream
            // afterwards; with no gamer, PlayerPic is cleared.
            SignedInGamer gamer = Gamer.SignedInGamers[ControllerIndex];
            if (gamer != null)
            {
                using (Stream picStream = gamer.GetProfile().GetGamerPicture())
                    PlayerPic = Texture2D.FromStream(game.GraphicsDevice, picStream);
            }
            else
                PlayerPic = null;
        }

        /// <summary>
        /// Pull the character
        /// </summary>
        private void LoadAvatarDescription(IAsyncResult result)
        {
            // Completes the asynchronous request. A valid description builds the renderer, and an
            // invalid one falls back to a random avatar. Height is then refreshed from
            // avatarDescription, which is the random one after a fallback, so
            // RefreshPlayerAttributes runs twice with the same height in that case.
            avatarDescription = AvatarDescription.EndGetFromGamer(result);

            if (avatarDescription.IsValid)
            {
                AvatarModel = new AvatarRenderer(avatarDescription);
                AvatarModel.Projection = Game1.Camera.ProjectionMatrix;
            }
            else
            {
                LoadRandomAvatar();
            }

            RefreshPlayerAttributes(avatarDescription.Height);
        }
        /// <summary>
        /// Creates a random description and its renderer synchronously, then sets the projection
        /// and the player's height from it.
        /// </summary>
        private void LoadRandomAvatar()
        {
            avatarDescription = AvatarDescription.CreateRandom();
            AvatarModel = new AvatarRenderer(avatarDescription);
            AvatarModel.Projection = Game1.Camera.ProjectionMatrix;

            RefreshPlayerAttributes(avatarDescription.Height);
        }
        /// <summary>
        /// Disposes the renderer and clears both the model and the description; with no renderer,
        /// nothing is changed.
        /// </summary>
        private void UnloadAvatar()
        {
            if (AvatarModel != null)
            {
                AvatarModel.Dispose();
                AvatarModel = null;
                avatarDescription = null;
            }
        }
        /// <summary>
        /// Alter player size based on Avatar attributes
        /// </summary>
        private void RefreshPlayerAttributes(float height)
        {
            // Maps avatar height to collision height in steps of 0.05: 1.58 or more gives 88, then
            // 85, 82 and 79, and below 1.43 gives 76. For 1.50, which is below 1.53 but at least
            // 1.48, dimensions.Y becomes 82. AvatarCenter uses this value to place the model.
            if (height >= 1.58f)
                dimensions.Y = 88;
            else if (height >= 1.53f)
                dimensions.Y = 85;
            else if (height >= 1.48f)
                dimensions.Y = 82;
            else if (height >= 1.43f)
                dimensions.Y = 79;
            else
                dimensions.Y = 76;
        }

        /// <summary>
        /// Menu version of the clip update: fixed lighting, the requested clip and the clip
        /// advance, with no level lighting, world matrix or state transitions. The int is cast to
        /// AnimationType unchecked. An empty slot is ignored by playAnimation, but a value outside
        /// the 26 slots makes the array index throw.
        /// </summary>
        public override void UpdateMenuCharacter(GameTime gameTime, int animation)
        {
            if (AvatarModel == null)
                return;

            // Update Lighting Scenario
            AvatarModel.AmbientLightColor = new Vector3(0.5f, 0.5f, 0.8f);
            AvatarModel.LightColor = new Vector3(0.8f, 0.8f, 0.8f);
            AvatarModel.LightDirection = new Vector3(1.0f, -1.0f, -1.0f);

            // Set the Animation
            playAnimation((AnimationType)animation);

            // update animations & transforms
            if (AvatarModel.State == AvatarRendererState.Ready)
            {
                customAnimations[(int)CurrentAnimation].Update(gameTime.ElapsedGameTime, true);
                currentBoneTransforms = customAnimations[(int)CurrentAnimation].BoneTransforms;
            }
        }

        /// <summary>
        /// Draws the avatar at the given spot with scale 80, rotation about Y and the caller's view
        /// and projection. It falls back to the stand pose when no custom bones exist yet.
        /// </summary>
        public override void DrawMenuCharacter(Vector3 _position, float rotY_radians, Matrix view, Matrix proj)
        {
            if (AvatarModel == null)
                return;

            // first
            AvatarModel.World = Matrix.CreateScale(80) * Matrix.CreateRotationY(rotY_radians) * Matrix.CreateTranslation(_position);
            AvatarModel.View = view;
            AvatarModel.Projection = proj;

            
            // draw the avi with appropriate matrices
            if (currentBoneTransforms != null)
                AvatarModel.Draw(currentBoneTransforms, customExpression);
            else
                AvatarModel.Draw(AvatarAnimation.BoneTransforms, AvatarAnimation.Expression);
        }

        /// <summary>
        /// Ignores hits while invincibilityTimer is positive, and hits whose AttackID is already
        /// queued. A landed hit's ID is then queued for the sphere's LifeSpan plus 20, so other
        /// spheres of the same attack cannot hit again during that time.
        /// </summary>
        public override void TakeDamage(CollisionSphere_Attack other)
        {
            if (invincibilityTimer > 0)
                return;

            if (IsAttackInQueue(other.AttackID))
                return;


            // Take the blow
            MIRIZORumbleEngine.GetInstance().RumbleController(ControllerIndex, 200, new Vector2(0.76f, 0.5f));
            ParticleFactory.getInstance().makeP_Impact(other.Position);
            ParticleFactory.getInstance().makeP_Shockwave(other.Position, new Vector3(Game1.RandomNumber.Next(30, 50)));
            // The player's own attack spheres are removed, so being hit cancels any attack in
            // progress.
            RemoveAllAttackSpheres();
            QueueAttackInfo(other.AttackID, (other.LifeSpan + 20));
            // The match freezes for the landed hit's hit lag.
            GameState_Playing.GetInstance(game).AddHitLag(other.HitLag);

            PlayerState = PlayerState.Hurt;
            // Next(8, 10) returns 8 or 9 at random, which is cast to AnimationType.
            playAnimation((AnimationType)Game1.RandomNumber.Next(8, 10));
            lastHitBy = (int)(other.Owner.ControllerIndex);
            lastHitByTimer = KILL_CREDIT_TIME;
            // Knockback replaces velocity with the launch vector, with Z set to zero.
            velocity = new Vector3(other.LaunchVector.X, other.LaunchVector.Y, 0);

            // Health is tested before the damage is subtracted. The hit that brings Health to zero
            // or below still uses normal knockback, scaled by 2.75, and only a later hit sends the
            // player Flying. A launch of (2, 3) becomes (5.5, 8.25).
            if (Health > 0)
            {
                velocity *= 2.75f;
                // The player turns to face the attacker: Right becomes true when the attacker's X
                // is greater.
                if (other.Owner.Position.X > Position.X)
                    Right = true;
                else
                    Right = false;

                // Leaves the player at least one jump after being hit.
                if (!(jumpsRemaining > 0))
                    jumpsRemaining = 1;



                Health -= other.Damage;
            }
            else
            {
                // Send flying
                PlayerState = PlayerState.Flying;
                // Flying keeps only the launch direction and sets speed to 25: (3, 4) becomes
                // (0.6, 0.8), then (15, 20).
                velocity.Normalize();
                velocity *= 25;
                playAnimation(AnimationType.Flying);
            }

            MIRIZOAudioEngine.GetInstance().PlaySound("impact");

        }
        #endregion
    }
}
