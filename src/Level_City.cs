/*
 * Defines a city stage on top of the Level base class. The constructor fills the inherited
 * settings: spawn points, camera and player bounds, lighting and the music track name.
 * customLoadContent loads three models and two textures through the game's content manager.
 * populateLevel places four box platforms through the entity factory, and customDraw renders the
 * sky and then the two city models. customDraw uses the fields that customLoadContent sets, so
 * loading has to run before the first draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
//////////////////////////////////////////////////////////////////////////
// Class      : Level_City.cs
//
// Version    : 6.1
// 
// Date       : 20/11/2017
//
//////////////////////////////////////////////////////////////////////////
// Revision History
//
// v6.1
// Updated header comment
//
// v6.0
// Original Version
//
//////////////////////////////////////////////////////////////////////////
namespace Avatar_SSBM
{
	public class Level_City : Level
	{
		#region Public Attributes
		#endregion
		#region Private Attributes
		/// <summary>
		/// The model and texture fields stay null until customLoadContent assigns them.
		/// </summary>
		private Model cityMain, cityXtra, levelModel_sky;
		private Texture2D texMain, texXtra;
		#endregion
        #region Public Accessors
        public Level_City()
        {
			// There are four spawn points, all at z 0; two are raised above y 0 (y 100 and y 50).
			SpawnLocations.Add(new Vector3(-300.0f, 100.0f, 0.0f));
			SpawnLocations.Add(new Vector3(200.0f, 0.0f, 0.0f));
			SpawnLocations.Add(new Vector3(-100.0f, 0.0f, 0.0f));
			SpawnLocations.Add(new Vector3(600.0f, 50.0f, 0.0f));
			
			CameraBounds = new Vector4(-300.0f, 575.0f, 200.0f, -50.0f);

			// Each component of the player bounds lies further out than the matching camera bound,
			// for example -1050 against -300 and 1350 against 575.
			PlayerBounds = new Vector4(-1050.0f, 1350.0f, 850.0f, -600.0f);

			Lighting_AmbientColour = new Vector4(0.7f ,0.7f, 0.9f, 1.0f);
			Lighting_AmbientIntensity = 0.15f;
			Lighting_DiffuseColour = new Vector4(0.9f, 0.9f, 0.7f, 1.0f);
			Lighting_DiffuseDirection = new Vector3(-0.75f, 0.75f, 1.0f);
			Lighting_DiffuseIntensity = 0.6f;

			Music = "Action_1";
        }
		#endregion
      
		#region Public Methods
		// Load level content
		public override void customLoadContent()
		{
			// Load models and textures
			cityMain = Game1.INSTANCE.Content.Load<Model>("Models/Levels/city/city_main");
			cityXtra = Game1.INSTANCE.Content.Load<Model>("Models/Levels/city/city_xtra");
			levelModel_sky = Game1.INSTANCE.Content.Load<Model>("Models/Levels/city/city_sky");
			texMain = Game1.INSTANCE.Content.Load<Texture2D>("Models/Levels/city/UVs_building");
			texXtra = Game1.INSTANCE.Content.Load<Texture2D>("Models/Levels/city/UVs_decos");
		}


		// Populate level with test objects
		public override void populateLevel()
		{
			// Create first building
			EntityFactory.getInstance().makeTestPlatform(new Vector3(-262.117f, -300.0f, 0.0f), new Vector3(200.0f, 700.0f, 50.0f));

			// Create second building
			EntityFactory.getInstance().makeTestPlatform(new Vector3(37.883f, -350.0f, 0.0f), new Vector3(400.0f, 600.0f, 50.0f));

			// Create third building
			EntityFactory.getInstance().makeTestPlatform(new Vector3(537.883f, -350.0f, 0.0f), new Vector3(200.0f, 700.0f, 50.0f));

			// Create fourth building
			EntityFactory.getInstance().makeTestPlatform(new Vector3(687.883f, -400.0f, 0.0f), new Vector3(100.0f, 600.0f, 50.0f));
		}

		// Update objects uniquely to the level
		public override void customUpdate(GameTime gameTime)
		{
			// Passes the update on, so any shared behaviour in the base class still runs for this
			// level.
			base.customUpdate(gameTime);
		}

		// Draw objects uniquely to the level
		public override void customDraw(SpriteBatch spriteBatch)
		{
			// The sky is drawn first at scale one and pushed far back (z 1500, y -500), behind the
			// buildings.
			Game1.INSTANCE.DrawModel(levelModel_sky, new Vector3(0.0f,-500.0f,1500.0f), Vector3.One);

			// Both city models share the same -50 Y offset, so the buildings and their decorations
			// stay aligned.
			Game1.INSTANCE.DrawRimLightModel(Matrix.CreateTranslation(new Vector3(0.0f,-50.0f,0.0f)), cityMain, texMain);
			Game1.INSTANCE.DrawRimLightModel(Matrix.CreateTranslation(new Vector3(0.0f,-50.0f,0.0f)),cityXtra, texXtra);	
		}
        #endregion
    }
}
