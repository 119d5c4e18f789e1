/*
 * Runs the level-select overlay with four rows (level, lives, health, gravity). Up and down choose
 * a row, left and right change its index, and each property setter clamps its index. customDraw
 * turns the indices into labels and selector positions, while PressStart turns the same indices
 * into lives, health and gravity values and then starts the chosen level. In trial mode left and
 * right only flash a notice that fades out in updateBackground, and start forces the default
 * options. The single instance keeps its selections between openings.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Avatar_SSBM
{
    public class MiniGameState_LevelSelect : MiniGameState
    {
        private static MiniGameState_LevelSelect instance;

        Texture2D menu, selector_levels, selector_other, noChanging;
        SpriteFont menuFont;

        /// <summary>
        /// trialTimer holds the notice at full strength in milliseconds, and trialAlpha is the
        /// alpha it is drawn with.
        /// </summary>
        int trialTimer;
        int trialAlpha = 0;

        /// <summary>
        /// Only the first call's game is stored. Later calls return the existing instance and
        /// ignore their argument.
        /// </summary>
        public static MiniGameState_LevelSelect GetInstance(Game1 game)
        {
            if (instance == null)
                instance = new MiniGameState_LevelSelect(game);
            return instance;
        }
        
        private MiniGameState_LevelSelect(Game1 game) : base(game) { }

        public override void customLoadContent()
        {
            menu = game.Content.Load<Texture2D>("Models/Menus/levSelect_menu");
            selector_levels = game.Content.Load<Texture2D>("Models/Menus/selector_level");
            selector_other = game.Content.Load<Texture2D>("Models/Menus/selector_other");
            noChanging = game.Content.Load<Texture2D>("Models/Menus/noChangeOpts");

            menuFont = game.Content.Load<SpriteFont>("Models/Menus/menuFont");
        }

        /// <summary>
        /// Defaults are the PLANE level, lives index 2 (3 lives), health index 1 (100) and gravity
        /// index 2 (NORMAL). The last three are the same values trial mode forces in PressStart.
        /// </summary>
        int itemSelected = 0;
        int levelSelected = 1;
        int livesOptionSelected = 2;
        int healthOptionSelected = 1;
        int gravityOptionSelected = 2;

        public override void Reset()
        {
            // Only the cursor returns to the top row. The level and option indices keep their
            // previous values.
            ItemSelected = 0;

            trialTimer = 0;
            trialAlpha = 0;

            base.Reset();
        }

        public int ItemSelected
        {
            get { return itemSelected; }
            // Clamped to 0..3, one index per drawn row. Going past an end stops there instead of
            // wrapping, so decrementing 0 gives -1, which is clamped back to 0.
            set { itemSelected = value; if (itemSelected > 3) itemSelected = 3; if (itemSelected < 0) itemSelected = 0; }
        }

        public int LevelSelected
        {
            get { return levelSelected; }
            // Clamped to 0..2, matching the three cases in customDraw and PressStart.
            set { levelSelected = value; if (levelSelected > 2) levelSelected = 2; if (levelSelected < 0) levelSelected = 0; }
        }

        public int LivesOptionSelected
        {
            get { return livesOptionSelected; }
            // Clamped to 0..8, the nine lives choices.
            set { livesOptionSelected = value; if (livesOptionSelected > 8) livesOptionSelected = 8; if (livesOptionSelected < 0) livesOptionSelected = 0; }
        }

        public int HealthOptionSelected
        {
            get { return healthOptionSelected; }
            // Clamped to 0..4, the five health choices.
            set { healthOptionSelected = value; if (healthOptionSelected > 4) healthOptionSelected = 4; if (healthOptionSelected < 0) healthOptionSelected = 0; }
        }

        public int GravityOptionSelected
        {
            get { return gravityOptionSelected; }
            // Clamped to 0..4. Index 2 is NORMAL.
            set { gravityOptionSelected = value; if (gravityOptionSelected > 4) gravityOptionSelected = 4; if (gravityOptionSelected < 0) gravityOptionSelected = 0; }
        }

        public override void updateBackground(GameTime gameTime)
        {
            // Assigning each property to itself re-runs its setter clamp on the stored value.
            ItemSelected = ItemSelected; //runs constraints
            LevelSelected = LevelSelected;

            // The notice stays put while the timer counts down. After that the alpha drops by 8
            // per update, taking 20 updates to go from 160 to 0.
            if (trialTimer > 0)
                trialTimer -= gameTime.ElapsedGameTime.Milliseconds;
            else if (trialAlpha > 0)
            {
                trialAlpha -= 8; if (trialAlpha <= 0) trialAlpha = 0;
            }

            base.updateBackground(gameTime);
        }

        public override void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Draw(menu, new Rectangle(0, 0, 1280, 720), Color.White);

            // text is reused across the four switches. Every index the clamps allow has a case, so
            // each label is set before it is drawn.
            string text = "";
            switch (LevelSelected)
            {
                case 0: text = "COLOSSEUM"; break;
                case 1: text = "PLANE"; break;
                case 2: text = "ROOFTOPS"; break;
            }

            // The four label heights (333, 392, 445 and 500) line up with the four rows.
            game.DrawStringCentered(menuFont, text, new Vector2(748, 333), Color.White);

            switch (LivesOptionSelected)
            {
                case 0: text = "1"; break;
                case 1: text = "2"; break;
                case 2: text = "3"; break;
                case 3: text = "4"; break;
                case 4: text = "5"; break;
                case 5: text = "10"; break;
                case 6: text = "15"; break;
                case 7: text = "20"; break;
                case 8: text = "25"; break;
            }

            game.DrawStringCentered(menuFont, text, new Vector2(748, 392), Color.White);

            switch (HealthOptionSelected)
            {
                case 0: text = "50"; break;
                case 1: text = "100"; break;
                case 2: text = "150"; break;
                case 3: text = "200"; break;
                case 4: text = "250"; break;
            }

            game.DrawStringCentered(menuFont, text, new Vector2(748, 445), Color.White);

            switch (GravityOptionSelected)
            {
                case 0: text = "+2"; break;
                case 1: text = "+1"; break;
                case 2: text = "NORMAL"; break;
                case 3: text = "-1"; break;
                case 4: text = "-2"; break;
            }

            game.DrawStringCentered(menuFont, text, new Vector2(748, 500), Color.White);

            // The level selector moves 256 px per level (x = 265, 521, 777), and the row selector
            // moves 57 px per row (y = 296, 353, 410, 467).
            spriteBatch.Draw(selector_levels, new Vector2(265 + 256 * LevelSelected, 55),
                Color.White);
            spriteBatch.Draw(selector_other, new Vector2(265, 296 + 57 * ItemSelected),
                Color.White);
            // The trial notice is drawn every frame with trialAlpha as its alpha, so it fades as
            // updateBackground lowers it.
            spriteBatch.Draw(noChanging, new Vector2(0, 292), new Color(255, 255, 255, trialAlpha));
        }

        /// <summary>
        /// The index is changed and then clamped, and the move sound plays even when the cursor is
        /// already at an edge.
        /// </summary>
        public override void MoveUp() { ItemSelected--; MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE"); }
        public override void MoveDown() { ItemSelected++; MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE"); }
        public override void MoveLeft()
        {
            // In trial mode the notice restarts at full strength for 2000 ms, the back sound
            // plays, and no option changes.
            if (Guide.IsTrialMode)
            {
                trialTimer = 2000;
                trialAlpha = 160;

                MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
                return;
            }

            // ItemSelected picks which of the four indices moves. The setter clamps the new value.
            switch (ItemSelected)
            {
                case 0:
                    LevelSelected--;
                    break;
                case 1:
                    LivesOptionSelected--;
                    break;
                case 2:
                    HealthOptionSelected--;
                    break;
                case 3:
                    GravityOptionSelected--;
                    break;
            }

            MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE");
        }
        /// <summary>
        /// Mirrors MoveLeft, stepping the selected index up instead of down.
        /// </summary>
        public override void MoveRight()
        {
            if (Guide.IsTrialMode)
            {
                trialTimer = 2000;
                trialAlpha = 160;

                MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
                return;
            }

            switch (ItemSelected)
            {
                case 0:
                    LevelSelected++;
                    break;
                case 1:
                    LivesOptionSelected++;
                    break;
                case 2:
                    HealthOptionSelected++;
                    break;
                case 3:
                    GravityOptionSelected++;
                    break;
            }

            MIRIZOAudioEngine.GetInstance().PlaySound("menu_MOVE");
        }
        /// <summary>
        /// OK behaves exactly like Start.
        /// </summary>
        public override void PressOK() { PressStart(); }
        public override void PressStart()
        {
            if (Guide.IsTrialMode)
            {
                // Trial mode resets the options to their defaults (3 lives, 100 health, NORMAL
                // gravity). The level index is not overwritten here.
                LivesOptionSelected = 2;
                HealthOptionSelected = 1;
                GravityOptionSelected = 2;
            }

            // Indices 0..4 map to 1..5 lives, and 5..8 jump to 10, 15, 20 and 25, matching the
            // drawn labels.
            switch (LivesOptionSelected)
            {
                case 0:
                    GameState_Playing.GetInstance(game).Lives = 1;
                    break;
                case 1:
                    GameState_Playing.GetInstance(game).Lives = 2;
                    break;
                case 2:
                    GameState_Playing.GetInstance(game).Lives = 3;
                    break;
                case 3:
                    GameState_Playing.GetInstance(game).Lives = 4;
                    break;
                case 4:
                    GameState_Playing.GetInstance(game).Lives = 5;
                    break;
                case 5:
                    GameState_Playing.GetInstance(game).Lives = 10;
                    break;
                case 6:
                    GameState_Playing.GetInstance(game).Lives = 15;
                    break;
                case 7:
                    GameState_Playing.GetInstance(game).Lives = 20;
                    break;
                case 8:
                    GameState_Playing.GetInstance(game).Lives = 25;
                    break;

            }

            // Each step adds 50 health, so index 0 gives 50 and index 4 gives 250.
            switch (HealthOptionSelected)
            {
                case 0:
                    GameState_Playing.GetInstance(game).Health = 50;
                    break;
                case 1:
                    GameState_Playing.GetInstance(game).Health = 100;
                    break;
                case 2:
                    GameState_Playing.GetInstance(game).Health = 150;
                    break;
                case 3:
                    GameState_Playing.GetInstance(game).Health = 200;
                    break;
                case 4:
                    GameState_Playing.GetInstance(game).Health = 250;
                    break;

            }

            // Index 2 (NORMAL) gives -3.14 on y, and each step changes it by 0.5. The label "+2"
            // gives a stronger -4.14 and "-2" a weaker -2.14.
            switch (GravityOptionSelected)
            {
                case 0:
                    Game1.Gravity = new Vector3(0, -4.14f, 0);
                    break;
                case 1:
                    Game1.Gravity = new Vector3(0, -3.64f, 0);
                    break;
                case 2:
                    Game1.Gravity = new Vector3(0, -3.14f, 0);
                    break;
                case 3:
                    Game1.Gravity = new Vector3(0, -2.64f, 0);
                    break;
                case 4:
                    Game1.Gravity = new Vector3(0, -2.14f, 0);
                    break;

            }

            // The settings are stored first, and then the level type matching the index is
            // started.
            switch (LevelSelected)
            {
                case 0:
                    game.PlayGame<Level_Arena>();
                    break;
                case 1:
                    game.PlayGame<Level_Airplane>();
                    break;
                case 2:
                    game.PlayGame<Level_City>();
                    break;
            }

            MIRIZOAudioEngine.GetInstance().PlaySound("menu_OK");
        }
        public override void PressB()
        {
            // Clearing the mini state closes the overlay without applying any settings.
            game.CurrentState.SetMiniState(null);
        }
        public override void PressBack()
        {
            game.CurrentState.SetMiniState(null);
        }

    }//class
}//namespace
