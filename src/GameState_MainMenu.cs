/*
 * Runs the main menu state: it moves a selector over five items with any of the four gamepads,
 * acts on the A button, and animates the camera and background particles. While a mini state such
 * as How To Play or Options is set, that state receives all updates, and it is drawn on top of the
 * menu. The selectable range depends on Guide.IsTrialMode, so the "buy" entry at index 0 can be
 * reached only in trial mode. A failed purchase shows a "can't buy" image that stays at full alpha
 * for two seconds and then fades out.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
#endregion
namespace Avatar_SSBM
{
    public class GameState_MainMenu : GameState
    {
        /// <summary>
        /// Milliseconds left before the "can't buy" image starts to fade.
        /// </summary>
        private int cantBuyCounter = 0; 
        private static GameState_MainMenu instance;
        private int itemSelected = 1;
        private Model menuModel, pickerModel, trialModel;
        Matrix view, projection;
        Vector3 camPos = new Vector3(-6.5f, 0, 200);
        Vector3 selectorPos = Vector3.Zero;
        Texture2D menuTexture, cantBuyTexture;

        /// <summary>
        /// Alpha of the "can't buy" image, from 0 (hidden) to 255.
        /// </summary>
        private int cantBuyAlpha = 0;
        int particleTimer = 0;
        public static GameState_MainMenu GetInstance(Game1 game){
            if(instance == null)
                instance = new GameState_MainMenu(game);
            return instance;
        }
        private GameState_MainMenu(Game1 game)
            : base(game)
        {
            menuMusic = "Menu_1";
        }

        /**
            0 = Buy the game (cant be selected)
            1 = Start Game
            2 = Controls
            3 = Options
            4 = Exit
         */

        public int ItemSelected {
            get { return itemSelected; }
            // Clamps to 0..4 in trial mode and to 1..4 otherwise; for example, setting -1 outside
            // trial mode gives 1, and setting 7 gives 4.
            set
            {
                itemSelected = value;
                if (itemSelected > 4)
                    itemSelected = 4;
                if (Guide.IsTrialMode)
                {
                    if (itemSelected < 0)
                        itemSelected = 0;
                }
                else {
                    if (itemSelected < 1)
                        itemSelected = 1;
                }
            }
        }
        public override void customLoadContent()
        {
            menuModel = game.Content.Load<Model>("Models/Menus/menu_main");
            pickerModel = game.Content.Load<Model>("Models/Menus/menuPicker");
            trialModel = game.Content.Load<Model>("Models/Menus/menu_buyTheGame");
            menuTexture = game.Content.Load<Texture2D>("Models/Menus/mainMenu_menu");

            cantBuyTexture = game.Content.Load<Texture2D>("Models/Menus/cantBuy");
            view = Matrix.CreateLookAt(camPos, new Vector3(-6.5f, 0, 50), Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(50), 16f / 9f, 1f, 5000.0f);
        }
        public override void Reset() {
            ItemSelected = 1;
            cantBuyCounter = 0;
            particleTimer = 0;
            Game1.Camera.Reset();
            MIRIZORumbleEngine.GetInstance().StopAllRumbles();
            ParticleFactory.ClearParticles();
            MIRIZOAudioEngine.GetInstance().PlayMusic(menuMusic);
        }
        
        public override void customUpdate(GameTime gameTime)
        {
            // While a mini state is open, the menu skips its own input, particles and camera
            // movement.
            if (CurrentMiniState != null)
            {
                CurrentMiniState.customUpdate(gameTime);
                return;
            }
            else{
                // loop through our four controllers
                for (int i = 0; i <= 3; i++)
                    processInput((PlayerIndex)i);

                // The fade starts only after the counter has run out; at 8 per update, fading from
                // 255 takes 32 updates.
                if (cantBuyCounter > 0)
                    cantBuyCounter -= gameTime.ElapsedGameTime.Milliseconds;
                else {
                    if (cantBuyAlpha > 0){
                        cantBuyAlpha -= 8;
                        if (cantBuyAlpha <= 0)
                            cantBuyAlpha = 0;
                    }
                }

                foreach (PointSprite p in ParticleFactory.GetActiveParticles())
                    p.customUpdate(gameTime);

                particleTimer += gameTime.ElapsedGameTime.Milliseconds;
                // Spawns one menu sprite about every 125 ms at x = -500 with a random height.
                if (particleTimer > 125) {
                    particleTimer = 0;
                    ParticleFactory.getInstance().makeP_MenuSprite(new Vector3(-500,Game1.RandomNumber.Next(-500, 300),70));
                }

                // Reapplies the clamp each frame, so a selection of 0 becomes 1 once trial mode is
                // no longer active.
                ItemSelected = ItemSelected; //runs the setter code
                // Moves 2.5% of the remaining distance each update, so the camera eases out from z
                // = 200 toward z = 400.
                camPos = Vector3.Lerp(camPos, new Vector3(-6.5f, 0, 400),0.025f);
                
                view = Matrix.CreateLookAt(camPos, new Vector3(-6.5f, 0, 50), Vector3.Up);

                
            }
        }

        /// <summary>
        /// Each press is acted on only on the frame it begins, found by comparing the current pad
        /// state with the previous one; the stick counts once when it crosses ±0.5.
        /// </summary>
        void processInput(PlayerIndex index) {
            GamePadState gps, pgps;
            switch (index)
            {
                case PlayerIndex.One: gps = game.Gps1; pgps = game.Pgps1; break;
                case PlayerIndex.Two: gps = game.Gps2; pgps = game.Pgps2; break;
                case PlayerIndex.Three: gps = game.Gps3; pgps = game.Pgps3; break;
                case PlayerIndex.Four: gps = game.Gps4; pgps = game.Pgps4; break;
                default: gps = game.Gps1; pgps = game.Pgps1; break;
            }

            if (gps.Buttons.A == ButtonState.Pressed && pgps.Buttons.A != ButtonState.Pressed){
                switch(ItemSelected){ 
                    // Only a failed purchase shows the "can't buy" image.
                    case 0: if(!game.PurchaseGame(index)) { cantBuyCounter = 2000; cantBuyAlpha = 255; } break;
                    case 1: game.ChangeGameState(GameState_CharSelect.GetInstance(game)); break;
                    case 2: SetMiniState(MiniGameState_HowToPlay.GetInstance(game)); break;
                    case 3: SetMiniState(MiniGameState_Options.GetInstance(game)); break;
                    case 4: game.Exit(); break;
                }
                // The OK sound plays for every A press, whichever item is selected.
                MIRIZOAudioEngine.GetInstance().PlaySound("menu_OK");
            }

            if ((gps.ThumbSticks.Left.Y >= 0.5f && pgps.ThumbSticks.Left.Y < 0.5f) || (gps.DPad.Up == ButtonState.Pressed && pgps.DPad.Up != ButtonState.Pressed)) {
                // Index 0 is the top item, so pressing up lowers the index.
                ItemSelected -= 1;
                MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE");
            }
            if ((gps.ThumbSticks.Left.Y <= -0.5f && pgps.ThumbSticks.Left.Y > -0.5f) || (gps.DPad.Down == ButtonState.Pressed && pgps.DPad.Down != ButtonState.Pressed)) {
                ItemSelected += 1;
                MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE");
            }
        }

        public override void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise);
            game.DrawModel(menuModel, Matrix.CreateTranslation(new Vector3(0, 0, 0)), view, projection);
            if (Guide.IsTrialMode)
                game.DrawModel(trialModel, Matrix.CreateTranslation(new Vector3(0, 0, 0)), view, projection);

            foreach (PointSprite p in ParticleFactory.GetActiveParticles())
                p.customDraw();


               
            // Selector heights follow the menu order from top to bottom, with a larger gap between
            // the buy entry and Start Game.
            switch(ItemSelected){ 
                case 0: selectorPos = new Vector3(115, 10, 5); break;
                case 1: selectorPos = new Vector3(115, -40, 5); break;
                case 2: selectorPos = new Vector3(115, -62, 5); break;
                case 3: selectorPos = new Vector3(115, -85, 5); break;
                case 4: selectorPos = new Vector3(115, -108, 5); break;
            }
            game.DrawModel(pickerModel, Matrix.CreateTranslation(selectorPos), view, projection);

            // Drawn every frame; at an alpha of 0 the image is invisible.
            spriteBatch.Draw(cantBuyTexture, new Vector2(612, 39), new Color(255, 255, 255,cantBuyAlpha));
            if(CurrentMiniState != null)
                CurrentMiniState.customDraw(spriteBatch,gameTime);
            spriteBatch.End();
        }
    }
}
