/*
 * Runs the character select screen as a single shared instance. Each update either passes control
 * to an open mini-state or polls all four gamepads, animates joined characters and spawns a
 * drifting menu sprite every 125 ms. Input compares each pad's current and previous state so a
 * held button acts once. Joining, costume changes, leaving and returning to the main menu all go
 * through the game's PlayerList, which the draw pass reads to show either a character or a press-A
 * prompt in each of four slots. Start opens the level select mini-state once at least two slots
 * are filled, and that mini-state is then drawn over the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Avatar_SSBM
{
    public class GameState_CharSelect : GameState
    {
        #region Singleton Stuff
        /// <summary>
        /// Created lazily on the first GetInstance call; later calls return it and ignore their
        /// game argument.
        /// </summary>
        private static GameState_CharSelect instance;
        public static GameState_CharSelect GetInstance(Game1 game)
        {
            if (instance == null)
                instance = new GameState_CharSelect(game);

            return instance;
        }
        #endregion

        #region Fields

        //Models
        private Model menuModel;
        private Model pressAModel; //If no player is at a certain index in the menu, display this
        
        //Textures
        private Texture2D menuTexture;

        //Camera Shortcut
        private Matrix view, projection;

        /// <summary>
        /// Milliseconds gathered since the last menu sprite was spawned.
        /// </summary>
        private int particleTimer = 0;
        
        #endregion

        
        
        private GameState_CharSelect(Game1 game)
            : base(game)
        {
            menuMusic = "Menu_1";
        }

        public override void customLoadContent()
        {
            
            //Load Game Assets
            menuModel = game.Content.Load<Model>("Models/Menus/menu_charSelect");
            pressAModel = game.Content.Load<Model>("Models/Menus/pressA_toJoin");
            menuTexture = game.Content.Load<Texture2D>("Models/Menus/charSelect_menu");

            //Camera init
            view = Matrix.CreateLookAt(new Vector3(-6.5f, 0, 500), new Vector3(-6.5f, 0, 50), Vector3.Up); //Move the FOV to the left a little
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(50), 16.0f / 9.0f, 1f, 5000f);

        }

        public override void Reset()
        {
            // Clears particles, rumble and camera before the base reset, so a return to this
            // screen starts with no leftover effects and a zeroed sprite timer.
            particleTimer = 0;
            ParticleFactory.ClearParticles();
            MIRIZORumbleEngine.GetInstance().StopAllRumbles();
            Game1.Camera.Reset();
            base.Reset();
        }

        public override void customUpdate(GameTime gameTime)
        {
            // While a mini-state is open, this screen's input, characters and particles stop
            // updating and only the mini-state advances.
            if (CurrentMiniState != null)
            {
                CurrentMiniState.customUpdate(gameTime);
            }
            else
            {
                for (int i = 0; i <= 3; i++) //Check 4 controllers
                    processInput((PlayerIndex)i);

                if (game.PlayerList[0] != null) game.PlayerList[0].UpdateMenuCharacter(gameTime, 0);
                if (game.PlayerList[1] != null) game.PlayerList[1].UpdateMenuCharacter(gameTime, 0);
                if (game.PlayerList[2] != null) game.PlayerList[2].UpdateMenuCharacter(gameTime, 0);
                if (game.PlayerList[3] != null) game.PlayerList[3].UpdateMenuCharacter(gameTime, 0);

                foreach (PointSprite p in ParticleFactory.GetActiveParticles())
                    p.customUpdate(gameTime);

                // The timer is zeroed, not reduced by 125, so leftover time is dropped: with 16 ms
                // steps it passes 125 at 128 ms, one sprite every 8 updates, at x -500 and a
                // random height.
                particleTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (particleTimer > 125)
                {
                    particleTimer = 0;
                    ParticleFactory.getInstance().makeP_MenuSprite(new Vector3(-500, Game1.RandomNumber.Next(-500, 300), 0));
                }
            }
        }

        /// <summary>
        /// Handles one controller's buttons for its own slot, acting only on presses that were not
        /// down in the previous state.
        /// </summary>
        private void processInput(PlayerIndex index)
        {
            GamePadState gps = new GamePadState();
            GamePadState pgps = new GamePadState();

            // Picks the current and previous state for this pad; any other index falls back to pad
            // one.
            switch ((int)index) //Don't ask...
            {
                case 0: gps = game.Gps1; pgps = game.Pgps1; break;
                case 1: gps = game.Gps2; pgps = game.Pgps2; break;
                case 2: gps = game.Gps3; pgps = game.Pgps3; break;
                case 3: gps = game.Gps4; pgps = game.Pgps4; break;
                default: gps = game.Gps1; pgps = game.Pgps1; break;
            }

            // Only counted when Start is pressed.
            int numPlayers = 0;
            
            if (game.PlayerList[(int)index] != null)
            {
                //Select the next costume
                if (gps.Buttons.A == ButtonState.Pressed &&
                    pgps.Buttons.A != ButtonState.Pressed)
                {
                    // Only Player_Avatar entries change costume; other player types ignore A and X
                    // here.
                    if (game.PlayerList[(int)index] is Player_Avatar)
                    {
                        MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE");
                        ((Player_Avatar)game.PlayerList[(int)index]).RefreshPlayerInfo(false);
                    }
                }

                //Select the previous costume
                if (gps.Buttons.X == ButtonState.Pressed &&
                    pgps.Buttons.X != ButtonState.Pressed)
                {
                    if (game.PlayerList[(int)index] is Player_Avatar)
                    {
                        MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE");
                        ((Player_Avatar)game.PlayerList[(int)index]).RefreshPlayerInfo(true);
                    }
                }

                //Move on
                if (gps.Buttons.Start == ButtonState.Pressed &&
                    pgps.Buttons.Start != ButtonState.Pressed)
                {
                    // Counts filled slots so the level select only opens with two or more players;
                    // the OK sound plays either way, and the return skips the B and Y checks for
                    // this pad this update.
                    for (int i = 0; i <= 3; i++)
                    {
                        if (game.PlayerList[i] != null)
                            numPlayers++;
                    }
                    
                    if(numPlayers >= 2)
                        this.SetMiniState(MiniGameState_LevelSelect.GetInstance(game));

                    MIRIZOAudioEngine.GetInstance().PlaySound("menu_OK");
                    return;
                }

                //go back
                if (gps.Buttons.B == ButtonState.Pressed &&
                    pgps.Buttons.B != ButtonState.Pressed) 
                {
                    MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
                    // Frees this pad's slot, which then draws the press-A prompt again.
                    game.RemovePlayer(index);
                }
            }
            else
            {
                //Add Player
                if (gps.Buttons.A == ButtonState.Pressed &&
                    pgps.Buttons.A != ButtonState.Pressed)
                {
                    // The cast that follows relies on AddPlayer having placed a Player_Avatar at
                    // this index.
                    game.AddPlayer(index);
                    ((Player_Avatar)game.PlayerList[(int)index]).RefreshPlayerInfo(false);
                    MIRIZOAudioEngine.GetInstance().PlaySound("menu_OK");
                }

                //go back
                if (gps.Buttons.B == ButtonState.Pressed &&
                    pgps.Buttons.B != ButtonState.Pressed)
                {
                    // B on an empty slot leaves the screen and empties all four slots, so joined
                    // players must join again next time.
                    game.ChangeGameState(GameState_MainMenu.GetInstance(game));
                    MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");

                    game.RemovePlayer(PlayerIndex.One);
                    game.RemovePlayer(PlayerIndex.Two);
                    game.RemovePlayer(PlayerIndex.Three);
                    game.RemovePlayer(PlayerIndex.Four);
                }
            }

            // Any pad, joined or not, can open the sign-in guide, asking for four panes and
            // allowing local profiles as well as online ones, unless the guide is already showing.
            if (gps.Buttons.Y == ButtonState.Pressed && pgps.Buttons.Y != ButtonState.Pressed)
            {
                if(!Guide.IsVisible)
                    Guide.ShowSignIn(4, false);
            }
        }

        public override void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Begins one batch for the whole screen, with default depth testing and
            // non-premultiplied alpha blending; every model and sprite below, including the
            // mini-state, draws inside it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise);//Stencil effects will come back to haunt me...

            //Draw Stage
            game.DrawModel(menuModel, Matrix.CreateTranslation(new Vector3(0f, 0, 0)), view, projection);

            // Particles are drawn after the menu model and before the characters.
            foreach(PointSprite p in ParticleFactory.GetActiveParticles())
                p.customDraw();

            //Calculate if a character should be displayed
            if(game.PlayerList[(int)PlayerIndex.One] != null) //Player One
                game.PlayerList[(int)PlayerIndex.One].DrawMenuCharacter(new Vector3(-180, 0, 60), MathHelper.ToRadians(180), view, projection);
            else
                game.DrawModel(pressAModel, Matrix.CreateTranslation(new Vector3(-185, 50, 60)), view, projection);

            // Slots sit 120 units apart at x -180, -60, 60 and 180, each character turned 180
            // degrees; the prompt is raised to y 50, with slot one's at x -185 and z 60 while the
            // others use z 55.
            if (game.PlayerList[(int)PlayerIndex.Two] != null) //Player Two
                game.PlayerList[(int)PlayerIndex.Two].DrawMenuCharacter(new Vector3(-60, 0, 60), MathHelper.ToRadians(180), view, projection);
            else
                game.DrawModel(pressAModel, Matrix.CreateTranslation(new Vector3(-60, 50, 55)), view, projection);

            if (game.PlayerList[(int)PlayerIndex.Three] != null) //Player Three
                game.PlayerList[(int)PlayerIndex.Three].DrawMenuCharacter(new Vector3(60, 0, 60), MathHelper.ToRadians(180), view, projection);
            else
                game.DrawModel(pressAModel, Matrix.CreateTranslation(new Vector3(60, 50, 55)), view, projection);

            if (game.PlayerList[(int) PlayerIndex.Four] != null) //Player Four
                game.PlayerList[(int)PlayerIndex.Four].DrawMenuCharacter(new Vector3(180, 0, 60), MathHelper.ToRadians(180), view, projection);
            else
                game.DrawModel(pressAModel, Matrix.CreateTranslation(new Vector3(180, 50, 55)), view, projection);
            

            // The mini-state draws last so it appears over the slots.
            if (CurrentMiniState != null)
            {
                CurrentMiniState.customDraw(spriteBatch, gameTime);
            }
            
            spriteBatch.End();
        }
    }
}
