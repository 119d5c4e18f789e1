#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
#endregion

namespace Avatar_SSBM
{

    /// <summary>
    /// A follow camera that slides toward the centre of all living players each frame and pulls
    /// back along Z as they spread apart, clamped to the level's camera bounds.
    /// </summary>
    public class FPSCamera
    {
        const float MOVE_SPEED = 4.0f; //how fast we want the camera to zoom in every frame
        const float ROT_SPEED = 0.025f; //how fast the camera will rotate

        public Vector3 Position = new Vector3(0, 50, 500); //initial camera position
        public Matrix ViewMatrix = Matrix.Identity; //the matrix we use to figure out what part of the scene the camera sees
        public Matrix ProjectionMatrix = Matrix.Identity;
        public Vector3 Forward = Vector3.Zero; //which way is considered forward by the camera, to move in circles, etc
        public Vector3 Up = Vector3.Zero;

        public float LeftrightRot = 0;
        public float UpdownRot = 0;

        float FOV, screenWidth, screenHeight, nearPlane, farPlane;

        //store bounding spheres we wish to enclose inside the cameras view frutstrum
        BoundingSphere SceneSphere = new BoundingSphere();
        List<Vector3> playerCenterList = new List<Vector3>();

        Game1 game;

        float desiredZoom = 0;

        public FPSCamera(float FOV, float screenWidth, float screenHeight, float nearPlane, float farPlane,Game1 game)
        {
            //check the validity of our screen parameters
            if (screenHeight < float.Epsilon)
                throw new Exception("screenHeight cannot be zero or a negative value");
            if (screenWidth < float.Epsilon)
                throw new Exception("screenWidth cannot be zero or a negative value");
            // The perspective projection needs a positive near plane; values below 0.1 are
            // refused.
            if (nearPlane < 0.1f) //Don't go to smaller than 0.1
                throw new Exception("nearPlane must be greater than 0.1");

            //Store the important screen values for later
            this.FOV = FOV;
            this.screenHeight = screenHeight;
            this.screenWidth = screenWidth;
            this.nearPlane = nearPlane;
            this.farPlane = farPlane;

            //Use XNA's function to initialize the projection matrix
            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV),
                                         screenWidth / screenHeight, nearPlane, farPlane);

            this.game = game;
            UpdateViewMatrix();
        }
        /// <summary>
        /// Yaw and pitch are not reset here, so any rotation set earlier survives a Reset.
        /// </summary>
        public void Reset() {
            Position = new Vector3(0, 50, 500); //initial camera position
            ViewMatrix = Matrix.Identity; //the matrix we use to figure out what part of the scene the camera sees
            Forward = Vector3.Zero; //which way is considered forward by the camera, to move in circles, etc
            Up = Vector3.Zero;
            UpdateViewMatrix();
        }
        /// <summary>
        /// Normalizing a zero vector yields NaN components, so this should only be read after
        /// UpdateViewMatrix has set Forward.
        /// </summary>
        public Vector3 NormalizedForward
        {
            get
            {
                Vector3 fwd = Forward;
                fwd.Normalize();
                return fwd;
            }
        }
        public Vector3 NormalizedUp
        {
            get
            {
                Vector3 up = Up;
                up.Normalize();
                return up;
            }
        }
        public void customUpdate()
        {
            // Rebuilt from scratch every frame, so players who died or ran out of lives drop out
            // of the framing at once.
            playerCenterList.Clear();
           
            foreach (Player p in game.PlayerList) {
                if (p != null && (p.Lives > 0 && p.DeathTimer <= 0))
                    playerCenterList.Add(p.Position);
            }
            
            // With nobody alive the previous sphere is kept, so the camera holds its last framing
            // instead of jumping.
            if (playerCenterList.Count > 0)
                SceneSphere = BoundingSphere.CreateFromPoints(playerCenterList);

            // Zoom is picked in steps from the spread of the players. For example, a radius of 120
            // gives a target Z of 400.
            if (SceneSphere.Radius < 50)
                desiredZoom = 265;
            else if (SceneSphere.Radius < 100)
                desiredZoom = 340;
            else if (SceneSphere.Radius < 175)
                desiredZoom = 400;
            else if (SceneSphere.Radius < 250)
                desiredZoom = 500;
            else if (SceneSphere.Radius < 325)
                desiredZoom = 600;
            else
                desiredZoom = 775;

            // With zero or one living player the radius would be 0, which would zoom in closest; a
            // fixed middle distance is used instead.
            if (!(playerCenterList.Count > 1))
                desiredZoom = 550;

            // CameraBounds is read as X = min X, Y = max X, Z = max Y, W = min Y. The order
            // matters, since Z is an upper and W a lower limit.
            if (SceneSphere.Center.X < game.CurrentLevel.CameraBounds.X)
                SceneSphere.Center.X = game.CurrentLevel.CameraBounds.X;
            if (SceneSphere.Center.X > game.CurrentLevel.CameraBounds.Y)
                SceneSphere.Center.X = game.CurrentLevel.CameraBounds.Y;
            if (SceneSphere.Center.Y > game.CurrentLevel.CameraBounds.Z)
                SceneSphere.Center.Y = game.CurrentLevel.CameraBounds.Z;
            if (SceneSphere.Center.Y < game.CurrentLevel.CameraBounds.W)
                SceneSphere.Center.Y = game.CurrentLevel.CameraBounds.W;
            // LerpX
            Position.X = MathHelper.Lerp(Position.X, SceneSphere.Center.X, 0.1f);
            // Each axis moves 10% of the remaining distance per frame, aiming 25 units above the
            // players' centre. For example, from Y 50 toward a target of 125 it moves to 57.5.
            Position.Y = MathHelper.Lerp(Position.Y, SceneSphere.Center.Y + 25, 0.1f);
            // Depth eases more slowly (7.5%) than panning, so zoom changes lag slightly behind
            // sideways motion.
            Position.Z = MathHelper.Lerp(Position.Z, desiredZoom, 0.075f);
            UpdateViewMatrix();
        }

        private void UpdateViewMatrix()
        {
            //Build a rotation matrix using YAW and PITCH
            Matrix lrRot, udRot;
            lrRot = Matrix.CreateRotationY(LeftrightRot);
            udRot = Matrix.CreateRotationX(UpdownRot);

            // Pitch is applied before yaw, so looking up or down stays relative to the turned
            // heading.
            Matrix rotation = udRot * lrRot;

            //Build a "global forward vector" that gets transformed in accordance with YAW and PITCH. This vector points forward
            Vector3 globalForward = new Vector3(0, 0, -1);

            //Apply a rotation matrix to the "global forward vector" based on the current YAW and PITCH
            Forward = Vector3.Transform(globalForward, rotation);

            //Calculate a point 1 unit away from the camera in the direction we want to look
            Vector3 centre = Position + Forward;

            //Build a "global up vector"
            Vector3 globalUp = new Vector3(0, 1, 0);

            //Apply the rotation matrix to the "global up vector" to calculate a proper up vector
            Up = Vector3.Transform(globalUp, rotation);

            //Redo the view matrix:
            //Position of camera
            //What the camera should be looking at
            //Which direction is up
            ViewMatrix = Matrix.CreateLookAt(Position, centre, Up);

            // The projection is rebuilt every update from the same stored values as in the
            // constructor, so changing FOV or the plane fields takes effect here.
            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV),
                                        screenWidth / screenHeight, nearPlane, farPlane);

        }
    }
}
