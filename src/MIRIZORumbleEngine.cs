using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Avatar_SSBM;
//////////////////////////////////////////////////////////////////////////
// Class      : MIRIZORumbleEngine.cs
//
// Version    : 6.1
// 
// Date       : 20/11/2017
//
//////////////////////////////////////////////////////////////////////////
// Description :
//
// Singleton class whose sole purpose is to provide control of the 
// controller rumble functionality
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
	/// <summary>
	/// Per-controller rumble state. RumbleTimer is in milliseconds, RumbleAmount holds the left and
	/// right motor strengths in 0..1, and RumbleDegrade multiplies the strength each update.
	/// </summary>
	public struct RumbleInfo
	{
		#region Public Atttributes
		public float RumbleTimer, RumbleDegrade;
		public Vector2 RumbleAmount;
		#endregion
	}

	public class MIRIZORumbleEngine
	{
		#region Private Attributes
		private static MIRIZORumbleEngine instance;
		private RumbleInfo[] controllerRumble = new RumbleInfo[4];
		#endregion

		#region Public Accessors
		public static MIRIZORumbleEngine GetInstance()
		{
			if (instance == null)
				instance = new MIRIZORumbleEngine();
			return instance;
		}
		#endregion

		#region Private Accessors
		// Private constructor, it must be accessed by GetInstance
		private MIRIZORumbleEngine() 
		{
			customLoadContent();
		}

		// Load content when GetInstance is called first time
		private void customLoadContent()
		{
			// Set up the rumble array
			for (int i = 0; i < 4; i++)
			{
				controllerRumble[i] = new RumbleInfo();
				controllerRumble[i].RumbleTimer = 0.0f;
				controllerRumble[i].RumbleDegrade = 1.0f;
				controllerRumble[i].RumbleAmount = Vector2.Zero;
			}
		}
		#endregion
		
		#region Public Methods
		// Update controller rumble
		public void customUpdate(GameTime gameTime)
		{
			int numToUpdate = 0;

			for (int i = 0; i < 4; i++)
			{
				// Go through each controller and see if it needs updating
				if (controllerRumble[i].RumbleTimer > 0.0f)
				{
					numToUpdate++;

					// Then go through the trigger and rumble update
					// Update the specific timer
					controllerRumble[i].RumbleTimer -= gameTime.ElapsedGameTime.Milliseconds;

					// The check to see if it's time to stop rumbling
					if (controllerRumble[i].RumbleTimer <= 0.0f)
						stopRumble((PlayerIndex)i);
					else if (controllerRumble[i].RumbleDegrade != 1.0f)
					{
						// Limit rumble amount according to updated rumble degradation rate
						controllerRumble[i].RumbleAmount *= controllerRumble[i].RumbleDegrade;
						// A growing rumble (degrade above 1) would otherwise pass 1.0, so it is
						// capped to the motor range.
						controllerRumble[i].RumbleAmount.X = MathHelper.Clamp(controllerRumble[i].RumbleAmount.X, 0.0f, 1.0f);
						controllerRumble[i].RumbleAmount.Y = MathHelper.Clamp(controllerRumble[i].RumbleAmount.Y, 0.0f, 1.0f);

						GamePad.SetVibration((PlayerIndex)i, controllerRumble[i].RumbleAmount.X, controllerRumble[i].RumbleAmount.Y);	
					}
				}
			}

			// When no controller had time left, every motor is zeroed again each update, including
			// pads that never rumbled.
			if (numToUpdate <= 0)
				StopAllRumbles();
		}

		// Stop controller rumble
		private void stopRumble(PlayerIndex pIndex) 
		{ 
			GamePad.SetVibration(pIndex, 0f, 0f);

			// Once stopped reset variables
			controllerRumble[(int)pIndex].RumbleTimer = 0.0f;
			controllerRumble[(int)pIndex].RumbleDegrade = 1.0f;
			controllerRumble[(int)pIndex].RumbleAmount = Vector2.Zero;
		}

		// Stop all controller rumble
		public void StopAllRumbles()
		{
			for (int i = 0; i < 4; i++)
				stopRumble((PlayerIndex)i);
		}

		// Rumble the controller according to the supplied details
		public void RumbleController(PlayerIndex pIndex, float rumbleTime, Vector2 rumbleAmount)
		{
			RumbleController(pIndex, rumbleTime, 1.0f, rumbleAmount);
		}

		// Rumble the controller according to the supplied details, supplying a rumble degradation value
		public void RumbleController(PlayerIndex pIndex, float rumbleTime, float rumbleDegrade, Vector2 rumbleAmount)
		{
			// Time is capped at 2.5 seconds. A degrade of at least 0.01 keeps a fading rumble from
			// reaching zero in one step.
			rumbleTime = MathHelper.Clamp(rumbleTime, 0.0f, 2500.0f);
			rumbleDegrade = MathHelper.Clamp(rumbleDegrade, 0.01f, 2.0f);
			rumbleAmount.X = MathHelper.Clamp(rumbleAmount.X, 0.0f, 1.0f);
			rumbleAmount.Y = MathHelper.Clamp(rumbleAmount.Y, 0.0f, 1.0f);

			// Only override the current rumble if the new rumble is more powerful
			if (controllerRumble[(int)pIndex].RumbleAmount.Length() <= rumbleAmount.Length())
			{
				// Apply rumble and degradation
				controllerRumble[(int)pIndex].RumbleTimer = rumbleTime;
				controllerRumble[(int)pIndex].RumbleDegrade = rumbleDegrade;
				controllerRumble[(int)pIndex].RumbleAmount = rumbleAmount;

				// Set rumble on controller
				GamePad.SetVibration(pIndex, rumbleAmount.X, rumbleAmount.Y);
			}
		}
		#endregion
    }
}
