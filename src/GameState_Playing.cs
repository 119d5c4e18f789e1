/*
 * Runs a match as a single shared state object. Reset prepares every occupied player slot and
 * starts a 1500 ms intro. Each frame, customUpdate either hands control to an active mini-state or
 * updates the camera, level and collisions and then advances one phase. The phases are hit lag,
 * intro countdown, outro countdown, or normal play with input and entities. The hitLagTimer,
 * introTimer and outroTimer fields pick the phase in customUpdate and the banner that customDraw
 * shows. When the outro nearly ends, the state switches to the victory screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Avatar_SSBM
{
    /// <summary>
    /// GameState to manage playing the actual game.
    /// </summary>
    public class GameState_Playing : GameState
    {
        #region Fields

        private static GameState_Playing instance;

        /// <summary>
        /// Lives and Health are copied into each player only by Reset, so changing them affects the
        /// next Reset and not a match in progress.
        /// </summary>
        public int Lives = 3;
        public int Health = 200;

        /// <summary>
        /// Hit lag countdown in milliseconds; while it is above zero the intro, outro and
        /// normal-play branches of customUpdate do not run.
        /// </summary>
        private int hitLagTimer = 0;
        /// <summary>
        /// Both timers start at zero until Reset runs; their values count down by elapsed
        /// milliseconds and may end below zero, so checks use &gt; 0 or &lt;= 0.
        /// </summary>
        private int introTimer, outroTimer = 0;
        private bool soundPlayed = false;

        /// <summary>
        /// Banner textures: m_ready while introTimer is above 750, m_rumble while it is from 1 to
        /// 750, and m_ko whenever outroTimer is above zero.
        /// </summary>
        Texture2D m_ready, m_rumble, m_ko;

        #endregion

        #region Initialization

        /// <summary>
        /// Private contructor for singleton
        /// </summary>
        /// <param name="game">reference to the main game</param>
        private GameState_Playing(Game1 game) : base(game)
        {
        }

        /// <summary>
        /// Static function for accessing singleton
        /// </summary>
        /// <param name="game">reference to the main game</param>
        /// <returns>instance of GameState_Playing</returns>
        public static GameState_Playing GetInstance(Game1 game)
        {
            // The game argument is used only on the first call; later calls return the existing
            // instance and ignore it.
            if (instance == null)
                instance = new GameState_Playing(game);
            return instance;
        }

        /// <summary>
        /// Override to load all content
        /// </summary>
        public override void customLoadContent()
        {
            m_ready = game.Content.Load<Texture2D>("Models/Menus/m_getReady");
            m_rumble = game.Content.Load<Texture2D>("Models/Menus/m_rumble");
            m_ko = game.Content.Load<Texture2D>("Models/Menus/m_ko");
        }

        /// <summary>
        /// Resests all info for all players, positions, etc.
        /// </summary>
        public override void Reset()
        {
            // PlayerList has four slots, and a null slot means no player in it.
            for (int i = 0; i < 4; i++)
            {
                if (game.PlayerList[i] != null)
                {
                    game.PlayerList[i].Lives = Lives;
                    game.PlayerList[i].Kills = 0;
                    game.PlayerList[i].SetMaxHealth(Health);
                    game.PlayerList[i].Respawn(null, false);
                    game.PlayerList[i].DrawMenuCharacter(new Vector3(-5000f),
                        MathHelper.ToRadians(game.PlayerList[i].rotationY), Game1.Camera.ViewMatrix, Game1.Camera.ProjectionMatrix);

                    // Only players of type Player_Avatar load a gamer picture.
                    if (game.PlayerList[i] is Player_Avatar)
                        ((Player_Avatar)game.PlayerList[i]).LoadGamerPic();
                }
            }

            // 1500 ms intro: m_ready shows for the first 750 ms, then the explosion sound plays
            // once and m_rumble shows until the timer reaches zero. Clearing soundPlayed lets the
            // sound play again in the next match, and SetMiniState(null) drops any leftover pause.
            introTimer = 1500;
            outroTimer = 0;
            soundPlayed = false;
            SetMiniState(null);
        }

        #endregion

        #region Update

        /// <summary>
        /// A new hit lag starts only when none is running, so calls do not stack or extend it. For
        /// example, with 40 ms left, AddHitLag(100) is ignored.
        /// </summary>
        public void AddHitLag(int hitLagInMilliseconds)
        {
            if(hitLagTimer <= 0)
                hitLagTimer = hitLagInMilliseconds;
        }

        /// <summary>
        /// Update logic for the main gameplay.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void customUpdate(GameTime gameTime)
        {
            // While a mini-state is set, none of the gameplay below runs, so all timers,
            // collisions and particles are frozen.
            if (CurrentMiniState != null)
            {
                CurrentMiniState.customUpdate(gameTime);
            }
            else
            {
                int livingPlayers = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (game.PlayerList[i] != null && game.PlayerList[i].Lives > 0)
                        livingPlayers++;
                }
                // The outro starts once one or no players still have lives. The outroTimer <= 0
                // check keeps it from restarting every frame while it counts down.
                if (livingPlayers <= 1 && outroTimer <= 0)
                {
                    outroTimer = 1500;
                }
                Game1.Camera.customUpdate();
                game.CurrentLevel.customUpdate(gameTime);

                #region COLLISION
                // Collisions run on every unpaused frame, including during hit lag, intro and
                // outro.
                PerformAttackCollisions();

                //performs all collision detection logic
                PerformAllCollisions();

                #endregion

                // Only one branch runs per frame, in priority order: hit lag, intro, outro, then
                // normal play. Player input and entities update only in the last one, so Start
                // cannot open the pause menu during the other phases.
                if (hitLagTimer > 0)
                {
                    hitLagTimer -= gameTime.ElapsedGameTime.Milliseconds;
                }
                else if(introTimer > 0)
                {
                    introTimer -= gameTime.ElapsedGameTime.Milliseconds;

                    //update animations of each existing player
                    for (int i = 0; i < 4; i++)
                    {
                        if (game.PlayerList[i] != null)
                            game.PlayerList[i].customUpdate_AnimationsOnly(gameTime);
                    }

                    // This fires on the first frame the timer drops below 750, which is about the
                    // same moment customDraw switches from m_ready to m_rumble.
                    if(introTimer < 750 && !soundPlayed)
                    {
                        MIRIZOAudioEngine.GetInstance().PlaySound("explosion");
                        soundPlayed = true;
                    }
                }
                else if(outroTimer > 0)
                {
                    outroTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    // The victory switch happens once the timer reaches 60 ms or less, not zero.
                    if (outroTimer <= 60)
                    {
                        // The winner is the ControllerIndex of the first slot, in order 0 to 3,
                        // that still has lives. If nobody has lives, it stays PlayerIndex.One.
                        PlayerIndex winner = PlayerIndex.One;
                        for (int i = 0; i < 4; i++)
                        {
                            if(game.PlayerList[i] != null && game.PlayerList[i].Lives > 0)
                            {
                                winner = game.PlayerList[i].ControllerIndex;
                                break;
                            }
                        }
                        game.ChangeGameState(GameState_Victory.GetInstance(game, winner));
                    }

                    //update animations of each existing player
                    for (int i = 0; i < 4; i++)
                    {
                        // This loop still runs on the frame the state changes to the victory
                        // screen.
                        if (game.PlayerList[i] != null)
                            game.PlayerList[i].customUpdate_AnimationsOnly(gameTime);
                    }
                }
                else
                {
                    //process input for each existing player
                    for (int i = 0; i < 4; i++)
                    {
                        // The slot number, not the player's ControllerIndex, chooses which gamepad
                        // pair processInput reads.
                        if (game.PlayerList[i] != null)
                            processInput((PlayerIndex)i);
                    }

                    // Entities
                    foreach (Entity3D entity in EntityFactory.GetActiveEntities())
                        entity.customUpdate(gameTime);
                }

                // Particles
                foreach (PointSprite particle in ParticleFactory.GetActiveParticles())
                    particle.customUpdate(gameTime);

                // This runs on every unpaused frame, whatever the phase.
                Game1.INSTANCE.UpdateRimLightEffect();
            }
        }

        /// <summary>
        /// Maps a slot to its current and previous gamepad states; the default case falls back to
        /// pad one. Pause is edge-triggered: Start must be pressed now and not in the previous
        /// state, so holding the button opens the pause menu only once.
        /// </summary>
        private void processInput(PlayerIndex index)
        {
            GamePadState currentPad, previousPad;
            switch ((int)index)
            {
                case 0:
                    currentPad = game.Gps1;
                    previousPad = game.Pgps1;
                    break;
                case 1:
                    currentPad = game.Gps2;
                    previousPad = game.Pgps2;
                    break;
                case 2:
                    currentPad = game.Gps3;
                    previousPad = game.Pgps3;
                    break;
                case 3:
                    currentPad = game.Gps4;
                    previousPad = game.Pgps4;
                    break;
                default:
                    currentPad = game.Gps1;
                    previousPad = game.Pgps1;
                    break;
            }

            //check for pause
            if (currentPad.Buttons.Start == ButtonState.Pressed && previousPad.Buttons.Start != ButtonState.Pressed)
            {
                SetMiniState(MiniGameState_Pause.GetInstance(game));
                MIRIZOAudioEngine.GetInstance().PlaySound("menu_BACK");
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draw order is level, entities, players, particles, HUDs, banner, then the mini-state
        /// last so it appears on top.
        /// </summary>
        public override void customDraw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied,
                SamplerState.LinearWrap, DepthStencilState.Default, RasterizerState.CullCounterClockwise);

            //draw level
            game.CurrentLevel.customDraw(spriteBatch);

            // Draw Entities
            foreach (Entity3D Entity in EntityFactory.GetActiveEntities())
                Entity.customDraw();

            // Draw active players
            foreach (Player player in game.PlayerList)
                if (player != null)
                    player.customDraw();

            // Draw particles
            foreach (PointSprite particle in ParticleFactory.GetActiveParticles())
                particle.customDraw();

            for (int i = 0; i < 4; i++)
            {
                if (game.PlayerList[i] != null)
                    game.PlayerList[i].customDrawHUD(spriteBatch);
            }

            // The KO banner takes precedence over the intro banners; all three share one 825x225
            // rectangle at (232, 224).
            if (outroTimer > 0)
                spriteBatch.Draw(m_ko, new Rectangle(232, 224, 825, 225), Color.White);
            else if (introTimer > 750)
                spriteBatch.Draw(m_ready, new Rectangle(232, 224, 825, 225), Color.White);
            else if (introTimer > 0)
                spriteBatch.Draw(m_rumble, new Rectangle(232, 224, 825, 225), Color.White);

            if (CurrentMiniState != null)
                CurrentMiniState.customDraw(spriteBatch, gameTime);
            spriteBatch.End();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gathers active attack spheres from every non-null player, whether or not they have
        /// lives, and tests each ordered pair. For spheres A and B, both A against B and B against
        /// A are checked, so each can receive onCollision. Pairs from the same owner are skipped.
        /// </summary>
        private void PerformAttackCollisions()
        {
            List<CollisionSphere_Attack> attackSpheres = new List<CollisionSphere_Attack>();
            foreach (Player player in game.PlayerList)
            {
                if (player != null)
                {
                    foreach (CollisionSphere_Attack attackSphere in player.GetActiveAttackSpheres())
                    {
                        attackSpheres.Add(attackSphere);
                    }
                }
            }
            foreach (CollisionSphere_Attack lhs in attackSpheres)
            {
                foreach (CollisionSphere_Attack collideRhs in attackSpheres)
                {
                    //same thing
                    if (lhs == collideRhs || lhs.Owner == collideRhs.Owner)
                        continue;

                    if (lhs.collidesWith(collideRhs))
                        lhs.onCollision(collideRhs);
                }
            }
        }

        /// <summary>
        /// Tests attack spheres against hurt spheres. Attack spheres come from every non-null
        /// player, but player spheres come only from players with lives left and DeathTimer &lt;=
        /// 0. Only the attacking sphere's onCollision is called, with the player sphere as its
        /// argument, and same-owner pairs are skipped.
        /// </summary>
        private void PerformAllCollisions()
        {
            List<CollisionSphere> attackSpheres = new List<CollisionSphere>();
            List<CollisionSphere> playerSpheres = new List<CollisionSphere>();
            foreach (Player player in game.PlayerList)
            {
                if (player != null)
                {
                    foreach (CollisionSphere_Attack attackSphere in player.GetActiveAttackSpheres())
                    {
                        attackSpheres.Add(attackSphere);
                    }
                }
            }
            foreach (Player player in game.PlayerList)
            {
                if (player != null && player.Lives > 0 && player.DeathTimer <= 0)
                {
                    foreach (CollisionSphere_Player sphere in player.GetActivePlayerSpheres())
                    {
                        playerSpheres.Add(sphere);
                    }
                }
            }
            //collide with those list
            foreach (CollisionSphere lhs in attackSpheres)
            {
                foreach (CollisionSphere collideRhs in playerSpheres)
                {
                    //same thing
                    if (lhs == collideRhs || lhs.Owner == collideRhs.Owner)
                        continue;

                    if (lhs.collidesWith(collideRhs))
                        lhs.onCollision(collideRhs);
                }
            }
        }

        #endregion
    }
}
