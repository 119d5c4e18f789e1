using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
//////////////////////////////////////////////////////////////////////////
// Class      : MIRIZOAudioEngine
//
// Version    : 6.1
// 
// Date       : 20/11/2017
//
//////////////////////////////////////////////////////////////////////////
// Description :
//
// Singleton class whose sole purpose is to provide control of the 
// audio functionality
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
    public class MIRIZOAudioEngine
    {
        #region Constants
        
        // How many different sounds can exist at any one
        // point
        private const int MAX_SIMULTANEOUS_SFX = 20;
        #endregion

        #region Class Attributes
        
        // Static singleton instance of MIRIZOAudioEngine
        static MIRIZOAudioEngine instance;
        
        // The main audio engine
        // The main sound bank
        // The main wave bank
        AudioEngine engine;
        /// <summary>
        /// The XACT engine must be created before its banks, and the bank files must exist under
        /// Content\Audio at run time.
        /// </summary>
        SoundBank soundBank;
        WaveBank waveBank;
        
        // List of all sounds currently playing
        List<Cue> sfxBank = new List<Cue>();

        // Holds reference to music currently playing
        Cue currentMusic;

        // The pitch value used for changing pitch on the fly
        // Range: 0.25 - 2.0
        // No change = 1.0
        float pitch = 0.0f;
        #endregion

        #region Public Accessors
        public static MIRIZOAudioEngine GetInstance()
        {
            if (instance == null)
                instance = new MIRIZOAudioEngine();
            return instance;
        }
        #endregion
      
        #region Private Accessors
        // Private constructor, it must be accessed by GetInstance
		private MIRIZOAudioEngine() 
		{
            customLoadContent();
		}

        // Load content when GetInstance is called first time
        private void customLoadContent()
        {
            // Create the audio, sound and wave banks
            engine = new AudioEngine(@"Content\Audio\assb.xgs");
            soundBank = new SoundBank(engine, @"Content\Audio\Sound Bank.xsb");
            waveBank = new WaveBank(engine, @"Content\Audio\Wave Bank.xwb");

            // Update the audio engine so it knows what it's got
            engine.Update();

            // Get cue and create and instance of every sfx available to game
            currentMusic = soundBank.GetCue("Silence"); // Need to get a cue before can stop, for initialization
            currentMusic.Stop(AudioStopOptions.Immediate); // So stop it straight away so it doesn't play that cue
            // Fills a fixed pool of 20 idle cues so PlaySound can reuse slots. Once a cue finishes
            // playing, that slot is reused.
            for (int i = 0; i < MAX_SIMULTANEOUS_SFX; i++)
				sfxBank.Add(soundBank.GetCue("impact"));
   
            // Volumes come from the game's static settings, so Game1 must set them before the
            // first GetInstance.
            SetMusicVolume(Game1.MusicVolume);
            SetSFXVolume(Game1.SFXVolume);
        }
   #endregion

        #region Public Methods
        // Update the audio engine
        public void customUpdate(GameTime gameTime)
        {
            engine.Update();
            // The pitch is only clamped here and is not applied to any cue in this class.
            pitch = MathHelper.Clamp(pitch, 0.25f, 2.0f);
        }

        // Check how many sounds are playing
        public int HowManyActive(string soundName)
        {
            int counter = 0;

            for (int i = 0; i < MAX_SIMULTANEOUS_SFX; i++)
            {
				// Only pooled effects are counted. Sounds from PlaySoundWithoutEffects are never
				// counted.
				if (sfxBank[i].Name == soundName && sfxBank[i].IsPlaying)
					counter++;
            }

            return counter;
        }

        // Play music
		public void PlayMusic(string trackName)
        {
			if (trackName == null || trackName == "")
				trackName = "Silence";

			// Asking for the track already playing does nothing, so it does not restart.
			if (trackName != currentMusic.Name)
            {
                // Stop the old track, then prepare another instance of the music cue
                currentMusic.Stop(AudioStopOptions.Immediate);
                currentMusic = soundBank.GetCue(trackName);    
                currentMusic.Play();
            }
        }

        // Play sound effect
		public bool PlaySound(string soundName)
        {
            if (soundName == null || soundName == "")
                return false;

            // Returns false when all 20 slots are busy, so the sound is dropped rather than
            // cutting off another one.
            for (int i = 0; i < MAX_SIMULTANEOUS_SFX; i++)
            {
                // Search for a sound which is currently not playing, and prepare it to
                // play the requested sfx
                if (!sfxBank[i].IsPlaying)
                {
					sfxBank[i] = soundBank.GetCue(soundName);
					sfxBank[i].Play();
					
					return true;
                }
            }
            
			return false;
        }

		// Play sound effect
		public void PlaySoundWithoutEffects(string soundName)
        {
            if (soundName == null || soundName == "")
                return;        

            // This sound bypasses the pool, so its cue is never tracked or limited.
            Cue s = soundBank.GetCue(soundName);
            s.Play();
        }

        // Changes the pitch for all sounds
        public void SetPitch(float pitch)
        {
            // Clamp pitch to supported range
            pitch = MathHelper.Clamp(pitch, 0.25f, 2.0f);
            
			// Apply changes to pitch
			this.pitch = pitch;
        }

		// Set music volume
		public void SetMusicVolume(float volume)
        {
            volume = MathHelper.Clamp(volume, 0.0f, 1.0f); // keep volume between 0.0f and 1.0f
		    // "Music" and "Default" are category names from the XACT project. Effects are assumed
		    // to be in Default.
		    engine.GetCategory("Music").SetVolume(volume);
        }

		// Set SFX volume
		public void SetSFXVolume(float volume)
        {
            volume = MathHelper.Clamp(volume, 0.0f, 1.0f); // keep volume between 0.0f and 1.0f
		    engine.GetCategory("Default").SetVolume(volume);
        }
        #endregion
    }
}
