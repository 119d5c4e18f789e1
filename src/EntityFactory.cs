/*
 * A static registry of level entities and a factory that builds players and platforms using assets
 * taken from the shared Game1 instance. getInstance(Game1) must run first: it stores the game that
 * every make method and GetActiveEntities read. Platforms are added to the shared Entities list,
 * while players are not and are gathered from game.PlayerList instead. GetActiveEntities merges
 * both sources, and ClearEntities empties the registry.
 */
#region Using Statements
using System.Collections.Generic;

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
    public class EntityFactory
    {
        /// <summary>
        /// Set only by the first getInstance(Game1) call; arguments passed to later calls are
        /// ignored.
        /// </summary>
        private static Game1 game;
        private EntityFactory() { }

        private static List<Entity3D> entities = new List<Entity3D>();

        public static List<Entity3D> Entities
        {
            get { return entities; }

        }

        /// <summary>
        /// Returns the first entity of type T whose Alive flag is false, or null when none is
        /// found.
        /// </summary>
        private static T getEntity<T>() where T : Entity3D
        {
            foreach (Entity3D e in Entities)
                if(e is T && !e.Alive)
                    return (T)e;
            return default(T);
        }

        /// <summary>
        /// Builds a new list on each call: live, non-null players come first, followed by live
        /// registered entities.
        /// </summary>
        public static List<Entity3D> GetActiveEntities() {
            List<Entity3D> activeEntities = new List<Entity3D>();
            foreach (Player p in game.PlayerList)
                if(p != null && p.Alive)
                    activeEntities.Add(p);
            foreach(Entity3D e in Entities)
                if(e.Alive)
                    activeEntities.Add(e);

            return activeEntities;
        }

        public static void ClearEntities(){
            entities.Clear();
        }
        
        private static EntityFactory instance;

        public static EntityFactory getInstance(Game1 Game) {
            if(instance == null){
                game = Game;
                instance = new EntityFactory();
            }

            return instance;
        }


        /// <summary>
        /// Returns null until getInstance(Game1) has run once.
        /// </summary>
        public static EntityFactory getInstance(){
            return instance;
        }
        
        /// <summary>
        /// The player is returned without being added to Entities.
        /// </summary>
        public Player_Avatar makePlayer_Avatar(Vector3 position, PlayerIndex pIndex)
        {
            Player_Avatar p = new Player_Avatar(position, new Vector3(20, 90, 20), game, pIndex);
            return p;
        }

        public Platform makeTestPlatform(Vector3 position, Vector3 dimensions){
            Platform p = new Platform(position,game.CubeModel,dimensions,game.Empty,game);
            entities.Add(p);
            return p;
        }

        public PassThruPlatform makeTestPassThruPlatform(Vector3 position, Vector3 dimensions) {
            PassThruPlatform p = new PassThruPlatform(position, game.CubeModel, dimensions, game.Empty,game);
            entities.Add(p);
            return p;
        }
    }
}
