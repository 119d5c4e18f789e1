/*
 * Shows the victory screen: it opens on a close-up of the winner's pedestal and slowly pulls back
 * to a wide shot of all four players. GetInstance records the winner on every call, even when it
 * returns an existing instance, and Reset aims the camera at that player's column. The winner is
 * found by matching each player's ControllerIndex, not by list position. Pressing Start or A on
 * any of the four pads returns to character select.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
#endregion
namespace Avatar_SSBM
{
    public class GameState_Victory : GameState
    {
        private static GameState_Victory instance;
        /// <summary>
        /// Static, so the last winner passed to GetInstance persists across instances and calls.
        /// </summary>
        private static PlayerIndex winningPlayer = PlayerIndex.One;
        Vector3 targPos = Vector3.Zero;
        /// <summary>
        /// Cleared by Reset, so the victory sound plays once each time the screen is entered.
        /// </summary>
        bool soundPlayed = false;
        public static GameState_Victory GetInstance(Game1 game, PlayerIndex winner) { 
            winningPlayer = winner;
            if (instance == null)
                instance = new GameState_Victory(game);
            return instance;
        }
        Model menuModel, pillarModel;
        Texture2D menuTexture;
        private GameState_Victory(Game1 game)
            : base(game)
        {

        }
        Matrix view, projection;
        Vector3 camPos;
        
        public override void customLoadContent()
        {
            menuModel = game.Content.Load<Model>("Models/Menus/menu_victory");
            pillarModel = game.Content.Load<Model>("Models/Menus/victoryPillar");
            menuTexture = game.Content.Load<Texture2D>("Models/Menus/vPressStart");
            camPos = new Vector3(-6.5f, -15, 425);
            targPos = new Vector3(-6.5f, 0, 50);
            view = Matrix.CreateLookAt(camPos, targPos, Vector3.Up);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(50), 16f / 9f, 1f, 5000.0f);
           
            // Reset overwrites the wide-shot camera set just above with the winner close-up; those
            // wide values are still the targets the update lerps toward.
            Reset();
        }
        public override void Reset()
        {
            MIRIZORumbleEngine.GetInstance().StopAllRumbles();
            // The X values -180, -60, 60 and 180 match the pedestal columns used in customDraw.
            switch(winningPlayer){
                case PlayerIndex.One:
                    camPos = new Vector3(-180, 40, 200); 
                    targPos = new Vector3(-180, 65, 60); 
                    break;
                case PlayerIndex.Two:
                    camPos = new Vector3(-60, 40, 200);
                    targPos = new Vector3(-60, 65, 60); 
                    break;
                case PlayerIndex.Three:
                    camPos = new Vector3(60, 40, 200); 
                    targPos = new Vector3(60, 65, 60); 
                    break;
                case PlayerIndex.Four:
                    camPos = new Vector3(180, 40, 200); 
                    targPos = new Vector3(180, 65, 60); 
                    break;    
            }
            soundPlayed = false;
            view = Matrix.CreateLookAt(camPos, targPos, Vector3.Up);
            ParticleFactory.ClearParticles();
            base.Reset();
        }

        public override void customUpdate(GameTime gameTime)
        {
            if(!soundPlayed){
                MIRIZOAudioEngine.GetInstance().PlaySound("victory");
                soundPlayed = true;
            }
            // loop through our four controllers
            for (int i = 0; i <= 3; i++)
                processInput((PlayerIndex)i);

            for (int i = 0; i <= 3; i++) {
                if (game.PlayerList[i] != null) {
                    // The winner gets animation 24 and every other present player gets 25.
                    if(game.PlayerList[i].ControllerIndex == winningPlayer)
                        game.PlayerList[i].UpdateMenuCharacter(gameTime,24);
                    else
                        game.PlayerList[i].UpdateMenuCharacter(gameTime, 25);
                }
            }

            // Covers 1% of the remaining distance per update, so the pull-back from the close-up
            // is gradual.
            camPos = Vector3.Lerp(camPos, new Vector3(-6.5f, -15, 425),0.01f);
            targPos = Vector3.Lerp(targPos, new Vector3(-6.5f, 0, 50), 0.01f);
            view = Matrix.CreateLookAt(camPos, targPos, Vector3.Up);
        }

        void processInput(PlayerIndex index) {
            GamePadState gps, pgps;
            switch (index) {
                case PlayerIndex.One: gps = game.Gps1; pgps = game.Pgps1; break;
                case PlayerIndex.Two: gps = game.Gps2; pgps = game.Pgps2; break;
                case PlayerIndex.Three: gps = game.Gps3; pgps = game.Pgps3; break;
                case PlayerIndex.Four: gps = game.Gps4; pgps = game.Pgps4; break;
                default: gps = game.Gps1; pgps = game.Pgps1; break;
            }
            // A new press of either Start or A counts, and each pad is checked separately.
            if ((gps.Buttons.Start == ButtonState.Pressed && pgps.Buttons.Start != ButtonState.Pressed) || (gps.Buttons.A == ButtonState.Pressed && pgps.Buttons.A != ButtonState.Pressed)) { 
                game.ChangeGameState(GameState_CharSelect.GetInstance(game));
                MIRIZOAudioEngine.GetInstance().PlaySound("menu_OK");
            }
        }

        public override void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise);
            game.DrawModel(menuModel, Matrix.CreateTranslation(new Vector3(0, 0, 0)), view, projection);
            int offset = 0;
            if (game.PlayerList[0] != null){
                // The winner's character and pillar are raised 75 units; the pillar sits 5 units
                // behind the character on Z.
                if(game.PlayerList[0].ControllerIndex == winningPlayer)offset = 75; else offset = 0;
                game.PlayerList[0].DrawMenuCharacter(new Vector3(-180, -80+offset, 60), MathHelper.ToRadians(180), view, projection);
                game.DrawModel(pillarModel, Matrix.CreateTranslation(new Vector3(-180, -80 + offset, 60 - 5)), view, projection);
            }
            if (game.PlayerList[1] != null){
                if(game.PlayerList[1].ControllerIndex == winningPlayer)offset = 75; else offset = 0;
                game.PlayerList[1].DrawMenuCharacter(new Vector3(-60, -80 + offset, 60), MathHelper.ToRadians(180), view, projection);
                game.DrawModel(pillarModel, Matrix.CreateTranslation(new Vector3(-60, -80 + offset, 60 - 5)), view, projection);
            }
            if (game.PlayerList[2] != null){
                if(game.PlayerList[2].ControllerIndex == winningPlayer)offset = 75; else offset = 0;
                game.PlayerList[2].DrawMenuCharacter(new Vector3(60, -80 + offset, 60), MathHelper.ToRadians(180), view, projection);
                game.DrawModel(pillarModel, Matrix.CreateTranslation(new Vector3(60, -80 + offset, 60 - 5)), view, projection);
            }
            if (game.PlayerList[3] != null){
                if(game.PlayerList[3].ControllerIndex == winningPlayer)offset = 75; else offset = 0;
                game.PlayerList[3].DrawMenuCharacter(new Vector3(180, -80+offset, 60), MathHelper.ToRadians(180), view, projection);
                game.DrawModel(pillarModel, Matrix.CreateTranslation(new Vector3(180, -80 + offset, 60 - 5)), view, projection);
            }
            // The prompt is drawn partly transparent, with an alpha of 200.
            spriteBatch.Draw(menuTexture,new Vector2(378,577), new Color(255,255,255, 200));
            spriteBatch.End();
        }
    }
}
