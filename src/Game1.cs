using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using VirtualInput;

namespace Avatar_SSBM
{
    /// <summary>
    /// The start class: a 1280x720 screen, the four pads, the fighters, the current state and
    /// level, and the drawing helpers the states and entities share.
    /// </summary>
    public class Game1 : Game
    {
        #region Statics

        public static Game1 INSTANCE;
        public static FPSCamera Camera;
        public static Random RandomNumber = new Random();
        // The level select's NORMAL gravity.
        public static Vector3 Gravity = new Vector3(0, -3.14f, 0);
        // Volume steps; 10 is full.
        public static int SFXVolume = 10;
        public static int MusicVolume = 10;
        public static bool Debug = false;

        #endregion

        #region Fields

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        public GameState CurrentState;
        public Level CurrentLevel;

        /// <summary>
        /// One slot per pad; null is a free slot.
        /// </summary>
        public Player[] PlayerList = new Player[4];

        // This update's and the previous update's pad states.
        public GamePadState Gps1, Gps2, Gps3, Gps4;
        public GamePadState Pgps1, Pgps2, Pgps3, Pgps4;

        public Texture2D Empty, HUD;
        public Model CubeModel, SphereModel;
        public SpriteFont GameFont;

        // Lighting for the rim-lit level models, taken from CurrentLevel.
        Vector3 rimAmbient, rimDiffuse, rimDirection = Vector3.Down;

        #endregion

        public Game1()
        {
            INSTANCE = this;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.GraphicsProfile = GraphicsProfile.HiDef;
            Content.RootDirectory = "Content";

            Components.Add(new VirtualGamePads(this));
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Camera = new FPSCamera(45, 1280, 720, 1, 10000, this);

            Empty = new Texture2D(GraphicsDevice, 1, 1);
            Empty.SetData(new[] { Color.White });
            HUD = Content.Load<Texture2D>("Textures/HUD");
            CubeModel = Content.Load<Model>("Models/cube");
            SphereModel = Content.Load<Model>("Models/sphere");
            GameFont = Content.Load<SpriteFont>("Models/Menus/menuFont");

            EntityFactory.getInstance(this);
            ParticleFactory.getInstance(this);
            MIRIZOAudioEngine.GetInstance();

            ChangeGameState(GameState_Splash.GetInstance(this));
        }

        #region States, players and levels

        public void ChangeGameState(GameState state)
        {
            CurrentState = state;
            state.Reset();
        }

        public void AddPlayer(PlayerIndex index)
        {
            PlayerList[(int)index] = EntityFactory.getInstance().makePlayer_Avatar(Vector3.Zero, index);
        }

        public void RemovePlayer(PlayerIndex index)
        {
            PlayerList[(int)index] = null;
        }

        /// <summary>
        /// Builds a fresh level of type T, starts the match and the level's music.
        /// </summary>
        public void PlayGame<T>() where T : Level, new()
        {
            EntityFactory.ClearEntities();
            ParticleFactory.ClearParticles();
            CurrentLevel = new T();
            ChangeGameState(GameState_Playing.GetInstance(this));
            MIRIZOAudioEngine.GetInstance().PlayMusic(CurrentLevel.Music);
        }

        /// <summary>
        /// Only a signed-in gamer can be sent to the marketplace; false means nobody could buy.
        /// </summary>
        public bool PurchaseGame(PlayerIndex index)
        {
            if (Gamer.SignedInGamers[index] == null)
                return false;
            Guide.ShowMarketplace(index);
            return true;
        }

        #endregion

        protected override void Update(GameTime gameTime)
        {
            // Components first: the pads' stand-in sets this update's pad states.
            base.Update(gameTime);

            Pgps1 = Gps1; Pgps2 = Gps2; Pgps3 = Gps3; Pgps4 = Gps4;
            Gps1 = GamePad.GetState(PlayerIndex.One);
            Gps2 = GamePad.GetState(PlayerIndex.Two);
            Gps3 = GamePad.GetState(PlayerIndex.Three);
            Gps4 = GamePad.GetState(PlayerIndex.Four);

            CurrentState.customUpdate(gameTime);
            ParticleFactory.SortParticles();

            MIRIZOAudioEngine.GetInstance().customUpdate(gameTime);
            MIRIZORumbleEngine.GetInstance().customUpdate(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            CurrentState.customDraw(spriteBatch, gameTime);
            base.Draw(gameTime);
        }

        #region Drawing helpers

        /// <summary>
        /// The states draw models inside a deferred SpriteBatch, which sets its device states only
        /// when it ends, so each 3D helper sets its own.
        /// </summary>
        private void Set3DStates(BlendState blendState)
        {
            GraphicsDevice.BlendState = blendState;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }

        private void DrawMeshes(Model model, Matrix world, Matrix view, Matrix projection, Action<BasicEffect> setEffect)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    setEffect(effect);
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }

        public void DrawModel(Model model, Matrix world, Matrix view, Matrix projection)
        {
            Set3DStates(BlendState.Opaque);
            DrawMeshes(model, world, view, projection, effect => effect.EnableDefaultLighting());
        }

        public void DrawModel(Model model, Vector3 position, Vector3 scale)
        {
            DrawModel(model, position, scale, Matrix.Identity);
        }

        public void DrawModel(Model model, Vector3 position, Vector3 scale, Matrix rotation)
        {
            DrawModel(model, Matrix.CreateScale(scale) * rotation * Matrix.CreateTranslation(position),
                Camera.ViewMatrix, Camera.ProjectionMatrix);
        }

        /// <summary>
        /// Takes the current level's lighting for DrawRimLightModel.
        /// </summary>
        public void UpdateRimLightEffect()
        {
            Level level = CurrentLevel;
            rimAmbient = new Vector3(level.Lighting_AmbientColour.X, level.Lighting_AmbientColour.Y,
                level.Lighting_AmbientColour.Z) * level.Lighting_AmbientIntensity;
            rimDiffuse = new Vector3(level.Lighting_DiffuseColour.X, level.Lighting_DiffuseColour.Y,
                level.Lighting_DiffuseColour.Z) * level.Lighting_DiffuseIntensity;
            // The level gives the direction towards the light; BasicEffect wants the way it shines.
            if (level.Lighting_DiffuseDirection != Vector3.Zero)
                rimDirection = -Vector3.Normalize(level.Lighting_DiffuseDirection);
        }

        /// <summary>
        /// A textured level model lit by the level's ambient and diffuse light. BasicEffect stands
        /// in for the rim-light shader, which can't be compiled on these machines.
        /// </summary>
        public void DrawRimLightModel(Matrix world, Model model, Texture2D texture)
        {
            Set3DStates(BlendState.Opaque);
            DrawMeshes(model, world, Camera.ViewMatrix, Camera.ProjectionMatrix, effect =>
            {
                effect.LightingEnabled = true;
                effect.TextureEnabled = true;
                effect.Texture = texture;
                effect.AmbientLightColor = rimAmbient;
                effect.DirectionalLight0.Enabled = true;
                effect.DirectionalLight0.DiffuseColor = rimDiffuse;
                effect.DirectionalLight0.Direction = rimDirection;
                effect.DirectionalLight1.Enabled = false;
                effect.DirectionalLight2.Enabled = false;
            });
        }

        /// <summary>
        /// A see-through, unlit model in one colour, for the debug view of collision volumes.
        /// </summary>
        public void DrawCollisionModel(Model model, Vector3 position, Vector3 scale, Color colour)
        {
            Set3DStates(BlendState.NonPremultiplied);
            DrawMeshes(model, Matrix.CreateScale(scale) * Matrix.CreateTranslation(position),
                Camera.ViewMatrix, Camera.ProjectionMatrix, effect =>
                {
                    effect.LightingEnabled = false;
                    effect.TextureEnabled = false;
                    effect.DiffuseColor = colour.ToVector3();
                    effect.Alpha = 0.5f;
                });
        }

        /// <summary>
        /// A skinned player model in its animation player's current pose.
        /// </summary>
        public void DrawSkinnedModel(Player player)
        {
            Set3DStates(BlendState.Opaque);
            Matrix[] bones = player.AnimationPlayer.GetSkinTransforms();
            foreach (ModelMesh mesh in player.Model.Meshes)
            {
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(bones);
                    effect.View = Camera.ViewMatrix;
                    effect.Projection = Camera.ProjectionMatrix;
                    effect.Texture = player.Texture;
                    effect.EnableDefaultLighting();
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Text centred on the point, in the SpriteBatch the current state has begun.
        /// </summary>
        public void DrawStringCentered(SpriteFont font, string text, Vector2 position, Color colour)
        {
            spriteBatch.DrawString(font, text, position - font.MeasureString(text) / 2, colour);
        }

        #endregion
    }
}
