/*
 * Sets up the arena stage: the constructor fixes four spawn points, camera and player bounds,
 * lighting and music, then customLoadContent loads the sky, background and foreground models with
 * their textures. populateLevel, which its own note says must run after loading, adds one solid
 * platform and three pass-through platforms and restarts the particle timers. Each update spawns
 * background dust and glowing particles on millisecond timers before the base level update runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Avatar_SSBM
{
    public class Level_Arena : Level
    {
        #region Fields
        
        //Models
        private Model bgModel, fgModel, skyModel;
        private Texture2D bgTexture, fgTexture;

        /// <summary>
        /// Millisecond counters for dust and glow particle spawns.
        /// </summary>
        int particleSpawner = 0;
        int otherSpawner = 0;
        #endregion

        #region Constructor
        
        public Level_Arena()
        {
            // Spawn x values line up with the platforms added in populateLevel: ±200 over the
            // 600-wide floor at x 0, and ±250 matching the side platforms at y 110.
            SpawnLocations.Add(new Vector3(-200, 50, 0));
            SpawnLocations.Add(new Vector3(200, 55, 0));
            SpawnLocations.Add(new Vector3(250, 170, 0));
            SpawnLocations.Add(new Vector3(-250, 170, 0));

            CameraBounds = new Vector4(-425, 425, 200, -50);
            // Each player bound lies beyond the matching camera bound, e.g. 1200 against 425
            // horizontally.
            PlayerBounds = new Vector4(-1200, 1200, 850, -600);

            Lighting_AmbientColour = new Vector4(0.9f, 0.8f, 0.8f, 1f);
            Lighting_AmbientIntensity = 0.25f;
            Lighting_DiffuseColour = new Vector4(0.9f, 0.75f, 0.5f, 1);
            Lighting_DiffuseDirection = new Vector3(0.5f, -0.5f, 0.75f);
            Lighting_DiffuseIntensity = 0.75f;
            Music = "Action_3";
        }

        #endregion

        public override void customLoadContent()
        {
            //Load in materials
            bgModel = Game1.INSTANCE.Content.Load<Model>("Models/Levels/arena/colosseumBG");
            fgModel = Game1.INSTANCE.Content.Load<Model>("Models/Levels/arena/colosseumFG");
            skyModel = Game1.INSTANCE.Content.Load<Model>("Models/Levels/arena/colosseumSky");


            bgTexture = Game1.INSTANCE.Content.Load<Texture2D>("Models/Levels/arena/colosseum_BG");
            fgTexture = Game1.INSTANCE.Content.Load<Texture2D>("Models/Levels/arena/colosseum_FG");

        }

        ///<summary> Call AFTER customLoadContent </summary>
        public override void populateLevel()
        {
            //Add Test Platform
            EntityFactory.getInstance().makeTestPlatform(new Vector3(0, -25, 0), new Vector3(600, 50, 50));
            EntityFactory.getInstance().makeTestPassThruPlatform(new Vector3(-250, 110, 0), new Vector3(150, 20, 50));
            EntityFactory.getInstance().makeTestPassThruPlatform(new Vector3(250, 110, 0), new Vector3(150, 20, 50));
            EntityFactory.getInstance().makeTestPassThruPlatform(new Vector3(0, 220, 0), new Vector3(300, 20, 50));


            // Zeroing the timers here makes each new population start its particle timing afresh.
            particleSpawner = 0;
            otherSpawner = 0;
        }

        public override void customDraw(SpriteBatch spriteBatch)
        {
            //Draws the sky model
            Game1.INSTANCE.DrawModel(skyModel, Vector3.Zero, Vector3.One);
            //Draws the main model
            Game1.INSTANCE.DrawRimLightModel(Matrix.CreateTranslation(new Vector3(0, 0, 0)), bgModel, bgTexture);
            // The foreground is lowered by 25, the same y as the solid platform made in
            // populateLevel.
            Game1.INSTANCE.DrawRimLightModel(Matrix.CreateTranslation(new Vector3(0, -25, 0)), fgModel, fgTexture);

        }

        public override void customUpdate(GameTime gameTime)
        {

            // Timers are zeroed rather than reduced, so leftover time is dropped: with 16 ms steps
            // dust appears every 63 updates (1008 ms), placed left of the stage and behind it at z
            // -400.
            particleSpawner += gameTime.ElapsedGameTime.Milliseconds;
            if (particleSpawner >= 1000)
            {
                particleSpawner = 0;
                ParticleFactory.getInstance().makeP_Dust(new Vector3(Game1.RandomNumber.Next(-1500, -1000), Game1.RandomNumber.Next(-600, 0), -400));
            }
            otherSpawner += gameTime.ElapsedGameTime.Milliseconds;
            // Glow spawns two particles every 13 updates (208 ms) at 16 ms steps, spread over a
            // wide random area at z -500.
            if (otherSpawner >= 200)
            {
                otherSpawner = 0;
                ParticleFactory.getInstance().makeP_Glowy(new Vector3(Game1.RandomNumber.Next(-750, 750), Game1.RandomNumber.Next(-100, 750), -500));
                ParticleFactory.getInstance().makeP_Glowy(new Vector3(Game1.RandomNumber.Next(-750, 750), Game1.RandomNumber.Next(-100, 750), -500));
            }

            
            
            // The base level update runs after the spawn checks.
            base.customUpdate(gameTime);
        }
                
    }
}
