/*
 * Pools PointSprite particles in one static list shared by the whole game. getInstance(Game1) must
 * be called first, because it stores the game and loads the two textures that every make method
 * passes on; the parameterless getInstance returns null until then. Each make method reuses the
 * first sprite that is no longer alive or appends a new one, then sets it up with its own size,
 * timing and velocity values. The list only grows until ClearParticles empties it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Avatar_SSBM
{
    /// <summary>
    /// Exists simply to aid in the creation of particles; NOT AN ENTITY
    /// </summary>
    public class ParticleFactory
    {
        /// <summary>
        /// The pool holds both living and dead sprites, and dead ones are recycled by getParticle.
        /// </summary>
        static List<PointSprite> particles = new List<PointSprite>();

        public static List<PointSprite> Particles
        {
            get { return particles; }
        }

        /// <summary>
        /// Builds a new list on each call, holding only the sprites currently alive, in pool order.
        /// </summary>
        public static List<PointSprite> GetActiveParticles()
        {
            List<PointSprite> result = new List<PointSprite>();
            foreach (PointSprite p in Particles)
                if (p.Alive) result.Add(p);
            return result;
        }

        //Textures
        static Texture2D particles_diffuse, particles_alpha;  

        static Game1 game;

        /// <summary>
        /// A linear scan that returns the first dead sprite in list order. It returns null when
        /// every sprite is alive or the pool is empty, which tells the caller to grow the pool.
        /// </summary>
        static PointSprite getParticle()
        {
            foreach (PointSprite p in Particles)
            { if (!p.Alive) return p; }
            return null;
        }

        private ParticleFactory() { }

        static ParticleFactory instance;

        /// <summary>
        /// Only the first call stores Game and loads the textures. Later calls ignore their
        /// argument.
        /// </summary>
        public static ParticleFactory getInstance(Game1 Game)
        {
            if (instance == null)
            {
                game = Game;
                instance = new ParticleFactory();
                customLoadContent();
            }

            return instance;
        }

        private static void customLoadContent()
        {
            particles_diffuse = game.Content.Load<Texture2D>("Textures/particles_diffuse");
            particles_alpha = game.Content.Load<Texture2D>("Textures/particles_alpha");
        }

        /// <summary>
        /// Used to return an already created instance. If one does not exist, null is returned.
        /// </summary>
        /// <returns>Returns the single instance of this class, as well as null on failure.</returns>
        public static ParticleFactory getInstance()
        {
            return instance;
        }

        public static void SortParticles()
        {
            // The order comes from PointSprite's own comparison.
            particles.Sort();
        }

        public static void ClearParticles()
        {
            // Drops living and dead sprites alike, so the next make call builds a fresh sprite.
            particles.Clear();
        }

        public PointSprite makeP_MenuSprite(Vector3 position)
        {
            PointSprite pointSprite = getParticle();

            // A new sprite is appended so that getParticle can recycle it once it dies.
            if (pointSprite == null)
            {
                pointSprite = new PointSprite(game);
                particles.Add(pointSprite);
            }

            // Smaller sprites get more speed and a longer life. Size 100 gives scale 1, velocity
            // (12, 5, 0) and lifespan 2750; size 50 gives scale 0.5, velocity (24, 10, 0) and
            // lifespan 4750.
            int size = Game1.RandomNumber.Next(50, 350);
            float scale = size * 0.01f;
            Vector3 vel = new Vector3(24.0f, 10.0f, 0.0f) / scale * 0.5f;
            int lifespan = (int)(2000 / scale) + 750;
            pointSprite.SetParameters(position, particles_diffuse, particles_alpha, 0.5f, 0.015f,
                new Vector3(size), 1.0f, 0.0f, 0, lifespan, new Vector2(0.0f,0.75f), vel);

            return pointSprite;
        }

        public PointSprite makeP_Cloud(Vector3 position)
        {
            PointSprite pointSprite = getParticle();

            if (pointSprite == null)
            {
                pointSprite = new PointSprite(game);
                particles.Add(pointSprite);
            }

            // i is 0..2, so the Vector2 passed has x 0, 0.25 or 0.5 and y 0.25. The size is
            // 750..1999 and the velocity is -40 in z.
            int i = Game1.RandomNumber.Next(0, 3);
            pointSprite.SetParameters(position, particles_diffuse, particles_alpha, 0.4f, 0.015f,
                new Vector3(Game1.RandomNumber.Next(750, 2000)), 1.0f, Game1.RandomNumber.Next(100, 500) * 0.01f, 0, 250, new Vector2(i*0.25f,0.25f), new Vector3(0.0f,0.0f,-40.0f));

            return pointSprite;
        }

        public PointSprite makeP_PlaneTrail(Vector3 position)
        {
            PointSprite pointSprite = getParticle();

            if (pointSprite == null)
            {
                pointSprite = new PointSprite(game);
                particles.Add(pointSprite);
            }

            int i = Game1.RandomNumber.Next(0, 3);
            // Same layout as the cloud but with a smaller size of 75..149 and different fourth and
            // fifth arguments.
            pointSprite.SetParameters(position, particles_diffuse, particles_alpha, 0.65f, 0.035f,
                new Vector3(Game1.RandomNumber.Next(75, 150)), 1.0f, Game1.RandomNumber.Next(100, 500) * 0.01f, 0, 0, new Vector2(i * 0.25f, 0.25f), new Vector3(0.0f, 0.0f, -40.0f));

            return pointSprite;
        }

        public PointSprite makeP_Dust(Vector3 position)
        {
            PointSprite pointSprite = getParticle();

            if (pointSprite == null)
            {
                pointSprite = new PointSprite(game);
                particles.Add(pointSprite);
            }

            int i = Game1.RandomNumber.Next(0, 3);
            // The size is 750..1499, the x velocity is 3..7, and the Vector2 has y 0.5.
            pointSprite.SetParameters(position, particles_diffuse, particles_alpha, 0.4f, 0.01f,
                new Vector3(Game1.RandomNumber.Next(750, 1500)), 1.0f, Game1.RandomNumber.Next(100, 500) * 0.01f, 0, 6000, new Vector2(i * 0.25f, 0.5f), new Vector3(Game1.RandomNumber.Next(3,8), 0.0f, 0.0f));

            return pointSprite;
        }

        public PointSprite makeP_Impact(Vector3 position)
        {
            PointSprite pointSprite = getParticle();

            if (pointSprite == null)
            {
                pointSprite = new PointSprite(game);
                particles.Add(pointSprite);
            }

            // The size is 30..49, and Next(268, 492) * 0.01 gives 2.68..4.91.
            pointSprite.SetParameters(position, particles_diffuse, particles_alpha, 1.0f, 0.1f,
                new Vector3(Game1.RandomNumber.Next(30, 50)), 1.06f, Game1.RandomNumber.Next(268, 492) * 0.01f, 0, 10, new Vector2(0.0f,0.0f), Vector3.Zero);

            return pointSprite;
        }

        public PointSprite makeP_Shockwave(Vector3 position, Vector3 dimensions)
        {
            PointSprite pointSprite = getParticle();

            if (pointSprite == null)
            {
                pointSprite = new PointSprite(game);
                particles.Add(pointSprite);
            }

            // Unlike the other makers, the size vector comes from the caller's dimensions rather
            // than a random draw.
            pointSprite.SetParameters(position, particles_diffuse, particles_alpha, 0.75f, 0.09f,
                dimensions, 1.1f, Game1.RandomNumber.Next(268, 492) * 0.01f, 0, 0, new Vector2(0.25f,0.0f), Vector3.Zero);

            return pointSprite;
        }

        public PointSprite makeP_Glowy(Vector3 position)
        {
            PointSprite pointSprite = getParticle();

            if (pointSprite == null)
            {
                pointSprite = new PointSprite(game);
                particles.Add(pointSprite);
            }

            // The size is 10..29, and the x and y velocities are each drawn from -4..4.
            pointSprite.SetParameters(position, particles_diffuse, particles_alpha, 0.75f, 0.02f,
                new Vector3(Game1.RandomNumber.Next(10, 30)), 1.0f, 0.0f, 0, 0, new Vector2(0.5f, 0.0f), new Vector3(Game1.RandomNumber.Next(-4, 5), Game1.RandomNumber.Next(-4, 5), 0));

            return pointSprite;
        }
    }//class
}//namespace
