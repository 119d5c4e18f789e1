using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Avatar_SSBM
{
    /// <summary>
    /// Axis-aligned box body. The box is centred on position and sized by dimensions, and the
    /// cached min/max bounds are what collision and drawing read.
    /// </summary>
    public class Entity3D
    {
        private Model model;
        private float minX;
        private float maxX;
        private float minY;
        private float maxY;
        private float minZ;
        private float maxZ;
        protected Vector3 position;
        protected Vector3 dimensions;
        protected Vector3 velocity;
        /// <summary>
        /// Remembered from the constructor so Reset can return the entity to where it was created.
        /// </summary>
        protected Vector3 startPosition = Vector3.Zero;
        protected Game1 game;

        private float opacity = 1.0f;
        public bool Alive;

        protected float Weight = 0.0f;
        protected bool CheckCollisions = false; //Only Check collisions if this is set to true
        protected bool PassThru = false;        //True if the player is dropping down through a dropthru platform

        public float rotationX = 0.0f;
        public float rotationY = 0.0f;

        public bool onGround = false;
        protected bool previousOnGround = false;

        public Texture2D Texture;

        /// <summary>
        /// New 3D Entity
        /// </summary>
        /// <param name="position">Starting AA-BoundingBox position (actual 3D Mesh may not be centered in bounding box)</param>
        /// <param name="model">3D Mesh Model</param>
        /// <param name="dimensions">Height, Width and Depth values for AA-Bounding Box</param>
        public Entity3D(Vector3 position, Model model, Vector3 dimensions, Texture2D texture, Game1 game)
        {
            this.game = game;
            this.velocity = Vector3.Zero;

            this.position = position;
            this.startPosition = position;
            this.model = model;
            this.dimensions = dimensions;
            // Bounds are needed before Teleport runs; Teleport then recomputes them from the same
            // position.
            CalculateMinMaxXYZ();

            Texture = texture;

            Alive = true;

            Teleport(position);
        }

        /// <summary>
        /// Minimum X Value of the AA-BoundingBox
        /// </summary>
        public float MinX
        {
            get { return minX; }
        }

        /// <summary>
        /// Maximum X Value of the AA-BoundingBox
        /// </summary>
        public float MaxX
        {
            get { return maxX; }
        }

        /// <summary>
        /// Minimum Y Value of the AA-BoundingBox
        /// </summary>
        public float MinY
        {
            get { return minY; }
        }

        /// <summary>
        /// Maximum Y Value of the AA-BoundingBox
        /// </summary>
        public float MaxY
        {
            get { return maxY; }
        }

        /// <summary>
        /// Minimum Z Value of the AA-BoundingBox
        /// </summary>
        public float MinZ
        {
            get { return minZ; }
        }

        /// <summary>
        /// Maximum Z Value of the AA-BoundingBox
        /// </summary>
        public float MaxZ
        {
            get { return maxZ; }
        }

        /// <summary>
        /// Velocity of the Entity3D per-second
        /// </summary>
        public Vector3 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        /// <summary>
        /// Center X,Y and Z Value of the AA-BoundingBox
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
        }

        /// <summary>
        /// Vector3 containing the Height, Width and Depth of the AA-BoundingBox
        /// </summary>
        public Vector3 Dimensions
        {
            get { return dimensions; }
        }

        /// <summary>
        /// 3D Mesh Model
        /// </summary>
        public Model Model
        {
            get { return model; }
        }

        /// <summary>
        /// Value between 0.0f and 1.0f (inclusive) indicating the opacity (aka Alpha value) of the 3D Mesh
        /// </summary>
        public float Opacity
        {
            get { return opacity; }
            set
            {
                // Out-of-range values are clamped to [0, 1] rather than rejected.
                if (value > 1.0f) value = 1.0f;
                if (value < 0.0f) value = 0.0f;
                opacity = value;
            }
        }

        /// <summary>
        /// Calculates the minimum and maximum values of the X, Y and Z Axes of this Entity3D.
        /// </summary>
        void CalculateMinMaxXYZ()
        {
            // Example: position.X 5 with dimensions.X 2 gives minX 4 and maxX 6. Every position
            // change must be followed by this call, as Move and Teleport do.
            minX = position.X - dimensions.X / 2;
            maxX = position.X + dimensions.X / 2;

            minY = position.Y - dimensions.Y / 2;
            maxY = position.Y + dimensions.Y / 2;

            minZ = position.Z - dimensions.Z / 2;
            maxZ = position.Z + dimensions.Z / 2;
        }

        /// <summary>
        ///Moves the Entity3D by the specified adjustment vector
        /// </summary>
        /// <param name="adjVector">Vector containing the X, Y and Z component of the translation</param>
        public void Move(Vector3 adjVector)
        {
            position += adjVector;
            CalculateMinMaxXYZ();
        }

        /// <summary>
        /// Teleports the Entity3D to the specified position
        /// </summary>
        /// <param name="newPosition">Vector containing the X, Y and Z coordinates of the new position</param>
        public void Teleport(Vector3 newPosition)
        {
            position = newPosition;
            CalculateMinMaxXYZ();
        }

        protected void PointTowardsMovementDirection(Vector3 Direction)
        {
        }

        public virtual void Reset()
        {
            Teleport(startPosition);
        }

        /// <summary>
        /// Returns a list of Triangles that represents the AA-BoundingBox
        /// </summary>
        public List<Triangle> GetTriangles()
        {
            // Twelve triangles, two per face, built from the bounds as they stand when called.
            List<Triangle> t = new List<Triangle>();

            //8 Corners of the bounding box
            Vector3 topLeftFront = new Vector3(MinX, MaxY, MinZ);
            Vector3 topLeftBack = new Vector3(MinX, MaxY, MaxZ);
            Vector3 topRightBack = new Vector3(MaxX, MaxY, MaxZ);
            Vector3 topRightFront = new Vector3(maxX, MaxY, MinZ);
            Vector3 bottomLeftFront = new Vector3(MinX, MinY, MinZ);
            Vector3 bottomLeftBack = new Vector3(MinX, MinY, MaxZ);
            Vector3 bottomRightBack = new Vector3(MaxX, MinY, MaxZ);
            Vector3 bottomRightFront = new Vector3(MaxX, MinY, MinZ);

            t.Add(new Triangle(topLeftFront, topRightBack, topLeftBack));
            t.Add(new Triangle(topLeftFront, topRightFront, topRightBack));

            t.Add(new Triangle(bottomLeftBack, bottomRightFront, bottomLeftFront));
            t.Add(new Triangle(bottomLeftBack, bottomRightBack, bottomRightFront));

            t.Add(new Triangle(topLeftFront, topLeftBack, bottomLeftBack));
            t.Add(new Triangle(topLeftFront, bottomLeftBack, bottomLeftFront));


            t.Add(new Triangle(topRightBack, topRightFront, bottomRightFront));
            t.Add(new Triangle(topRightBack, bottomRightFront, bottomRightBack));

            t.Add(new Triangle(topRightFront, topLeftFront, bottomLeftFront));
            t.Add(new Triangle(topRightFront, bottomLeftFront, bottomRightFront));

            t.Add(new Triangle(topLeftBack, topRightBack, bottomRightBack));
            t.Add(new Triangle(topLeftBack, bottomRightBack, bottomLeftBack));

            return t;

        }


        public static float Vector2ToRadians(Vector2 input)
        {
            // Angle measured from (0, -1) toward +X: (0, -1) gives 0 and (1, 0) gives pi/2.
            return ((float)Math.Atan2(input.X, -input.Y));
        }

        /// <summary>
        /// Returns the shortest push that separates this box from other, along a single axis, or
        /// zero if they do not overlap. Strict comparisons mean boxes that only touch do not count.
        /// </summary>
        protected Vector3 checkForCollisions(Entity3D other)
        {
            Vector3 adjVector = Vector3.Zero;

            if (MinX < other.MaxX && MaxX > other.MinX &&
                MinY < other.MaxY && MaxY > other.MinY &&
                MinZ < other.MaxZ && MaxZ > other.MinZ)
            {
                float adj;
                float mag = 0f;

                // The push points away from the other box's centre. Equal centres push in the
                // positive direction. Example: this X spans 0..2 and other spans 1.5..4, so adj =
                // 1.5 - 2 = -0.5.
                if (Position.X < other.Position.X) adj = other.MinX - MaxX;
                else adj = other.MaxX - MinX;

                mag = adj;
                adjVector = new Vector3(1, 0, 0);

                if (Position.Y < other.Position.Y) adj = other.MinY - MaxY;
                else adj = other.MaxY - MinY;

                // Strict less-than means ties keep the earlier axis, so X wins over Y and Y over
                // Z.
                if (Math.Abs(adj) < Math.Abs(mag))
                {
                    mag = adj;
                    adjVector = new Vector3(0, 1, 0);
                }

                if (Position.Z < other.Position.Z) adj = other.MinZ - MaxZ;
                else adj = other.MaxZ - MinZ;

                if (Math.Abs(adj) < Math.Abs(mag))
                {
                    mag = adj;
                    adjVector = new Vector3(0, 0, 1);
                }

                adjVector = adjVector * mag;

                return adjVector;
            }

            else return adjVector;
        }

        /// <summary>
        /// Handles what occurs if a collision occurs between two entities
        /// </summary>
        /// <param name="other">The Entity3D that the original Entity3D collided with</param>
        /// <param name="adjVector">The adjustment vector from the collision originally calculated in update from the call to checkForCollisions</param>
        protected virtual void onCollision(Entity3D other, Vector3 adjVector)
        {
            // A pass-through platform only stops an entity that is pushed upward, is falling, has
            // its bottom above the platform's centre and is not dropping through. Every other
            // contact is ignored entirely, so the box is not moved.
            if(other is PassThruPlatform) 
            {
                if (adjVector.Y > 0 && Velocity.Y < 0 && MinY > other.Position.Y && !PassThru)
                {
                    ;
                }
                else return;
            }

            if (adjVector.Y != 0)
            {
                // Vertical speed is kept when it already carries the entity away from the contact
                // faster than the push. Otherwise it is zeroed so the entity stops against the
                // surface.
                if ((adjVector.Y < 0 && Velocity.Y < adjVector.Y) || (adjVector.Y > 0 && Velocity.Y > adjVector.Y)) { }
                else
                {
                    Velocity = new Vector3(Velocity.X, 0, Velocity.Z);
                }
                //If Character is on top of a platform
                if (adjVector.Y > 0 && velocity.Y < 2) onGround = true;
            }

            Move(adjVector);
        }

        public virtual void customUpdate(GameTime gameTime)
        {
            // Gravity is scaled by Weight, so a Weight of 0 never falls. Move below applies the
            // whole velocity each update.
            Velocity = Velocity + (Game1.Gravity * Weight * (float)(gameTime.ElapsedGameTime.Milliseconds / 1000.0));

            // Vertical speed is kept within [-10, 10].
            if (velocity.Y > 10) velocity.Y = 10;
            else if (velocity.Y < -10) velocity.Y = -10;

            // onGround is cleared every update and only onCollision sets it again, so
            // previousOnGround holds the previous update's result.
            previousOnGround = onGround;
            onGround = false;

            Move(Velocity);


            if (CheckCollisions)
            {
                // Each collision moves this entity at once, so later checks in the loop see the
                // corrected box. The order of active entities can therefore change the result.
                foreach (var item in EntityFactory.GetActiveEntities())
                {
                    if (item == this) continue;

                    Vector3 adjVector = checkForCollisions(item);

                    if (adjVector != Vector3.Zero) onCollision(item, adjVector);

                }
            }
        }

        public virtual void customDraw()
        {
            // Draws the shared cube scaled to the box, not the entity's own model.
            game.DrawModel(game.CubeModel, Position, Dimensions);
        }

    }
}
