/*
 * Runs the airplane stage. The constructor fixes spawn points, bounds, lighting and music,
 * customLoadContent fetches the fuselage, propeller, sky and background-plane assets, and
 * populateLevel adds the platform and seeds two background planes at random. Each customUpdate
 * advances shared fields (propeller spin, sky turn, fuselage pitch, background-plane positions and
 * banks) and spawns cloud and trail particles on millisecond timers. customDraw reads those same
 * fields to place the models, so it needs customLoadContent to have run first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Avatar_SSBM
{
    public class Level_Airplane : Level
    {
        Model levelModel, levelModel_prop, levelModel_sky, levelModel_bgPlane;
        Texture2D levelTexture, bgPlaneTex;

        /// <summary>
        /// Radian angles. prop_Rot spins the four propellers and sky_Rot turns both the sky model
        /// and the diffuse light.
        /// </summary>
        float prop_Rot = 0.0f;
        float sky_Rot = 0.0f;
        /// <summary>
        /// Fuselage pitch in radians, starting at the field default of 0 and eased toward
        /// plane_targetRot in customUpdate.
        /// </summary>
        float plane_Rot;
        float plane_targetRot = 0.0f;
        /// <summary>
        /// Millisecond accumulators that customUpdate fills from elapsed game time and zeroes
        /// whenever they fire.
        /// </summary>
        int particleSpawner = 0;
        int planeSpawner = 0;

        /// <summary>
        /// Bank angles are kept in degrees and only converted to radians in customDraw.
        /// </summary>
        float bgPlane1RotZ;
        float targetBgPlane1RotZ;
        float bgPlane2RotZ;
        float targetBgPlane2RotZ;
        /// <summary>
        /// Current positions are lerped toward their target positions, and a new target is picked
        /// once a plane gets within 100 units of the old one.
        /// </summary>
        Vector3 bgPlane1Pos;
        Vector3 bgPlane1TargetPos;
        Vector3 bgPlane2Pos;
        Vector3 bgPlane2TargetPos = Vector3.Zero;

        /// <summary>
        /// Constructor
        /// </summary>
        public Level_Airplane()
        {
            //Spawn locations
            SpawnLocations.Add(new Vector3(-100.0f, 45.0f, 0));
            SpawnLocations.Add(new Vector3(100.0f, 45.0f, 0));
            SpawnLocations.Add(new Vector3(-300.0f, 45.0f, 0));
            SpawnLocations.Add(new Vector3(300.0f, 45.0f, 0));

            //Camera bounds
            CameraBounds = new Vector4(-425.0f, 425.0f, 200.0f, -50.0f);

            //Player bounds
            PlayerBounds = new Vector4(-1200.0f, 1200.0f, 850.0f, -600.0f);

            //Lighting
            Lighting_AmbientColour = new Vector4(0.5f, 0.5f, 0.75f, 1.0f);
            Lighting_AmbientIntensity = 0.15f;
            Lighting_DiffuseColour = new Vector4(0.7f, 0.7f, 0.95f, 1.0f);
            // customUpdate rotates this same base vector by sky_Rot on every update, so this value
            // lasts only until the first update.
            Lighting_DiffuseDirection = new Vector3(0.25f, 0.75f, 1.0f);
            Lighting_DiffuseIntensity = 0.65f;

            Music = "Action_2";
        }

        /// <summary>
        /// Custom-loads the unique contents of this level
        /// </summary>
        public override void customLoadContent()
        {
            levelModel = Game1.INSTANCE.Content.Load<Model>("Models/Levels/airplane/hercules");
            levelModel_prop = Game1.INSTANCE.Content.Load<Model>("Models/Levels/airplane/hercules_propellor");
            levelModel_sky = Game1.INSTANCE.Content.Load<Model>("Models/Levels/airplane/hercules_sky");
            levelModel_bgPlane = Game1.INSTANCE.Content.Load<Model>("Models/Levels/airplane/bgPlane");
            levelTexture = Game1.INSTANCE.Content.Load<Texture2D>("Models/Levels/airplane/hercules_tex");
            bgPlaneTex = Game1.INSTANCE.Content.Load<Texture2D>("Models/Levels/airplane/bgPlane_UV");
        }

        /// <summary>
        /// Populates the level with its platforms/enemies/bosses/etc
        /// </summary>
        public override void populateLevel()
        {
            EntityFactory.getInstance().makeTestPlatform(new Vector3(0, -25, 0), new Vector3(750, 50, 50));

            // Random.Next excludes its upper bound, so the bank is -35..34 degrees. The start and
            // target positions are drawn independently, so each plane begins moving on the first
            // update.
            targetBgPlane1RotZ = Game1.RandomNumber.Next(-35, 35);
            bgPlane1TargetPos = new Vector3(Game1.RandomNumber.Next(-1200, -150), Game1.RandomNumber.Next(100, 300), -350);
            bgPlane1Pos = new Vector3(Game1.RandomNumber.Next(-1200, -150), Game1.RandomNumber.Next(100, 300), -350);
            targetBgPlane2RotZ = Game1.RandomNumber.Next(-35, 35);
            bgPlane2TargetPos = new Vector3(Game1.RandomNumber.Next(150, 1200), Game1.RandomNumber.Next(100, 300), -400);
            bgPlane2Pos = new Vector3(Game1.RandomNumber.Next(150, 1200), Game1.RandomNumber.Next(100, 300), -400);

            // Zeroing the timers makes a repopulated level start counting from scratch.
            particleSpawner = 0;
            planeSpawner = 0;

        }

        private void getNewPlaneTargetRot()
        {
            // Next(-175, 175) gives -175..174, which scales to -0.175..0.174 radians of pitch.
            plane_targetRot = Game1.RandomNumber.Next(-175, 175) * 0.001f;
        }

        public override void customUpdate(GameTime gameTime)
        {
            prop_Rot += 0.6f;

            // At 0.0005 radians per update, a full turn of 2π takes about 12566 updates before the
            // wrap below resets the angle.
            sky_Rot += 0.0005f;
            Lighting_DiffuseDirection = Vector3.Transform(new Vector3(0.25f, 0.75f, 1.0f),
                Matrix.CreateRotationY(sky_Rot));
            if (sky_Rot >= MathHelper.ToRadians(360)) sky_Rot = 0;

            // Each update closes 0.3% of the remaining gap, so the motion slows near the target.
            // For example, a gap of 0.2 shrinks to 0.1994 after one update.
            plane_Rot = MathHelper.Lerp(plane_Rot, plane_targetRot, 0.003f);
            // Once within 0.025 radians, a new target is drawn. If that target is also close, it
            // is simply replaced again on the next update.
            if (Math.Abs(plane_Rot - plane_targetRot) <= 0.025f) getNewPlaneTargetRot();

            // With 16 ms updates, the 13th update reaches 208 and spawns a cloud. Resetting to 0
            // discards the extra 8 ms, so the real interval is at least 200 ms.
            particleSpawner += gameTime.ElapsedGameTime.Milliseconds;
            if (particleSpawner >= 200)
            {
                particleSpawner = 0;
                // The cloud spawns at x -800..799, y -800..-301 and z 500.
                ParticleFactory.getInstance().makeP_Cloud(new Vector3(Game1.RandomNumber.Next(-800, 800), Game1.RandomNumber.Next(-800, -300), 500));
            }

            planeSpawner += gameTime.ElapsedGameTime.Milliseconds;
            // With 16 ms updates this fires every 5th update (80 ms), because four updates only
            // reach 64.
            if (planeSpawner >= 66)
            {
                planeSpawner = 0;
                // Trails are emitted 150 units behind each background plane in z, and at two fixed
                // points at x ±375.
                ParticleFactory.getInstance().makeP_PlaneTrail(bgPlane1Pos - new Vector3(0,0,150));
                ParticleFactory.getInstance().makeP_PlaneTrail(bgPlane2Pos - new Vector3(0, 0, 150));
                ParticleFactory.getInstance().makeP_PlaneTrail(new Vector3(-375,0,-50));
                ParticleFactory.getInstance().makeP_PlaneTrail(new Vector3(375,0,-50));
            }

            // Banks ease 0.75% of the remaining gap per update, measured in degrees.
            bgPlane1RotZ = MathHelper.Lerp(bgPlane1RotZ, targetBgPlane1RotZ, 0.0075f);
            bgPlane2RotZ = MathHelper.Lerp(bgPlane2RotZ, targetBgPlane2RotZ, 0.0075f);
            bgPlane1Pos = Vector3.Lerp(bgPlane1Pos, bgPlane1TargetPos, 0.005f);
            // Plane 1 keeps to the left at x -900..-51. Each new leg flips its bank sign: a
            // negative target becomes 5..34, and anything else, including 0, becomes -35..-6.
            if (Math.Abs((bgPlane1Pos - bgPlane1TargetPos).Length()) < 100.0f)
            {
                bgPlane1TargetPos = new Vector3(Game1.RandomNumber.Next(-900, -50),
                    Game1.RandomNumber.Next(-200, 300), -350);
                if (targetBgPlane1RotZ < 0) targetBgPlane1RotZ = Game1.RandomNumber.Next(5, 35);
                else targetBgPlane1RotZ = Game1.RandomNumber.Next(-35, -5);
            }

            bgPlane2Pos = Vector3.Lerp(bgPlane2Pos, bgPlane2TargetPos, 0.005f);
            // Plane 2 mirrors plane 1 on the right at x 50..899, flying at a deeper z of -400.
            if (Math.Abs((bgPlane2Pos - bgPlane2TargetPos).Length()) < 100.0f)
            {
                bgPlane2TargetPos = new Vector3(Game1.RandomNumber.Next(50, 900),
                    Game1.RandomNumber.Next(-200, 300), -400);
                if (targetBgPlane2RotZ < 0) targetBgPlane2RotZ = Game1.RandomNumber.Next(5, 35);
                else targetBgPlane2RotZ = Game1.RandomNumber.Next(-35, -5);
            }

            // The base update runs after this level has advanced its own state.
            base.customUpdate(gameTime);
        }

        /// <summary>
        /// Draws level-specific graphics after the level entities are drawn
        /// </summary>
        /// <param name="spriteBatch"></param>
        public override void customDraw(SpriteBatch spriteBatch)
        {
            //Draw the level's main model:
            Game1.INSTANCE.DrawModel(levelModel_sky, Vector3.Zero, Vector3.One, Matrix.CreateRotationY(sky_Rot));

            // XNA multiplies row vectors, so the left factor applies first. The fuselage is
            // pitched about its own origin and then moved 25 units in z.
            Game1.INSTANCE.DrawRimLightModel(Matrix.CreateRotationX(plane_Rot) *
                Matrix.CreateTranslation(new Vector3(0, 0, 25)), levelModel,
            levelTexture);
            // Each propeller spins about Z, is moved to its mount, and is then pitched by
            // plane_Rot about the world origin, so it tilts together with the fuselage.
            Game1.INSTANCE.DrawRimLightModel(Matrix.CreateRotationZ(prop_Rot) *
                Matrix.CreateTranslation(new Vector3(-185, -14.75f, 99)) *
                Matrix.CreateRotationX(plane_Rot), levelModel_prop,
            levelTexture);
            Game1.INSTANCE.DrawRimLightModel(Matrix.CreateRotationZ(prop_Rot) *
                Matrix.CreateTranslation(new Vector3(-92, -14.75f, 99)) *
                Matrix.CreateRotationX(plane_Rot), levelModel_prop,
            levelTexture);
            Game1.INSTANCE.DrawRimLightModel(Matrix.CreateRotationZ(prop_Rot) *
                Matrix.CreateTranslation(new Vector3(92, -14.75f, 99)) *
                Matrix.CreateRotationX(plane_Rot), levelModel_prop,
            levelTexture);
            Game1.INSTANCE.DrawRimLightModel(Matrix.CreateRotationZ(prop_Rot) *
                Matrix.CreateTranslation(new Vector3(185, -14.75f, 99)) *
                Matrix.CreateRotationX(plane_Rot), levelModel_prop,
            levelTexture);

            // The stored bank in degrees is converted here. Each plane is banked about its own
            // origin before being placed at its current position.
            Game1.INSTANCE.DrawRimLightModel(Matrix.CreateRotationZ(MathHelper.ToRadians(bgPlane1RotZ)) * Matrix.CreateTranslation(bgPlane1Pos), levelModel_bgPlane,
                bgPlaneTex);
            Game1.INSTANCE.DrawRimLightModel(Matrix.CreateRotationZ(MathHelper.ToRadians(bgPlane2RotZ)) * Matrix.CreateTranslation(bgPlane2Pos), levelModel_bgPlane,
                bgPlaneTex);
        }
    }
}
