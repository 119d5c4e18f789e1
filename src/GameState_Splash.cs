/*
 * Timed intro screen. A single, lazily created instance counts elapsed milliseconds and, after 500
 * ms, slides three logo textures in from outside the 1280×720 view. After 1250 ms it tilts one of
 * them, and at 2250 ms it hands over to the main menu. Positions move by a fixed step per update,
 * not scaled by elapsed time.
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
    class GameState_Splash : GameState
    {
        private static GameState_Splash instance;
        /// <summary>
        /// Later calls return the first instance and ignore their game argument.
        /// </summary>
        public static GameState_Splash GetInstance(Game1 game)
        {
            if (instance == null) instance = new
                GameState_Splash(game);
            return instance;
        }

        int splashTimer = 0;

        Texture2D logo_ho;
        Texture2D logo_hum;
        Texture2D logo_games;

        Vector2 pos_ho = new Vector2(232, -407);
        Vector2 pos_hum = new Vector2(1280, 159);
        Vector2 pos_games = new Vector2(419, 720);
        float rot_games = 0f;

        private GameState_Splash(Game1 game)
            : base(game)
        {
        }

        public override void customLoadContent()
        {
            logo_ho = game.Content.Load<Texture2D>("Menus/logo_HO");
            logo_hum = game.Content.Load<Texture2D>("Menus/logo_HUM");
            logo_games = game.Content.Load<Texture2D>("Menus/logo_GAMES");
        }

        public override void customUpdate(GameTime gameTime)
        {
            splashTimer += gameTime.ElapsedGameTime.Milliseconds;

            if (splashTimer > 500)
            {
                if (pos_ho.Y < 159)
                {
                    pos_ho.Y += 30;
                    if (pos_ho.Y >= 159) pos_ho.Y = 150;
                }
                if (pos_hum.X > 419)
                {
                    pos_hum.X -= 48;
                    if (pos_hum.X <= 419) pos_hum.X = 419;
                }
                // Moves 14 pixels per update from 720, so it settles on the 19th update after the
                // 500 ms mark: 720 − 18×14 = 468, then 454 is clamped to 455.
                if (pos_games.Y > 455)
                {
                    pos_games.Y -= 14;
                    if (pos_games.Y <= 455) pos_games.Y = 455;
                }
            }

            if (splashTimer > 1250)
            {
                // Tilting waits until the slide has finished; 0.75 degrees per update reaches the
                // 7.5 cap after 10 updates, and customDraw converts it to radians.
                if (pos_games.Y <= 455)
                {
                    rot_games += .75f;
                    if (rot_games > 7.5) rot_games = 7.5f;
                }
            }

            if (splashTimer >= 2250)
                game.ChangeGameState(GameState_MainMenu.GetInstance(game));
        }

        public override void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            game.GraphicsDevice.Clear(Color.White);
            spriteBatch.Begin();
            spriteBatch.Draw(logo_ho, pos_ho, Color.White);
            spriteBatch.Draw(logo_hum, pos_hum, Color.White);
            spriteBatch.Draw(logo_games, pos_games, null, Color.White, MathHelper.ToRadians(rot_games), Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
