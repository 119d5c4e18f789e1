using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Avatar_SSBM;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using VirtualInput;
using Xunit;

namespace Avatar_SSBM.Tests
{
    /// <summary>
    /// The one real Game1 of the test process. MonoGame keeps to the first thread that touches it,
    /// so every call runs on one thread of its own; the game's singletons keep this game.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public Game1 Game;
        public VirtualGamePads Pads;
        public int SplashFrames;
        public bool StartedOnSplash;

        public GameFixture()
        {
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            Do(() =>
            {
                Game = new Game1();
                Pads = Game.Components.OfType<VirtualGamePads>().Single();
                // Exactly one fixed 16 ms update a frame, however slow the machine draws.
                Game.MaxElapsedTime = Game.TargetElapsedTime;
                Game.InactiveSleepTime = TimeSpan.Zero;
                Game.RunOneFrame();
                StartedOnSplash = Game.CurrentState is GameState_Splash;
                while (Game.CurrentState is GameState_Splash && SplashFrames < 1000)
                {
                    Game.RunOneFrame();
                    SplashFrames++;
                }
            });
        }

        /// <summary>Runs the action on the game's thread and waits for it.</summary>
        public void Do(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
                done.Wait();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) Game.RunOneFrame();
        }

        /// <summary>Holds the buttons and stick for the given frames, then lets go for one.</summary>
        public void Press(PlayerIndex pad, Buttons buttons, Vector2 stick = default(Vector2), int frames = 1)
        {
            Pads.Hold(pad, buttons, stick);
            Frames(frames);
            Pads.Release(pad);
            Frames(1);
        }

        /// <summary>Back to the main menu with no fighters, as a trial.</summary>
        public void ToMainMenu()
        {
            for (int i = 0; i < 4; i++) Pads.Release((PlayerIndex)i);
            Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = true;
            for (int i = 0; i < 4; i++) Game.RemovePlayer((PlayerIndex)i);
            Game.ChangeGameState(GameState_MainMenu.GetInstance(Game));
            GameState_MainMenu.GetInstance(Game).SetMiniState(null);
            Frames(2);
        }

        /// <summary>Character select with a fighter joined on each of the given pads.</summary>
        public void ToCharSelect(params PlayerIndex[] joining)
        {
            ToMainMenu();
            Press(PlayerIndex.One, Buttons.A);
            foreach (PlayerIndex pad in joining) Press(pad, Buttons.A);
        }

        /// <summary>A match of level T between pads One and Two with the trial's settings, past its
        /// intro.</summary>
        public void StartMatch<T>() where T : Level, new()
        {
            ToCharSelect(PlayerIndex.One, PlayerIndex.Two);
            GameState_Playing.GetInstance(Game).Lives = 3;
            GameState_Playing.GetInstance(Game).Health = 100;
            Game1.Gravity = new Vector3(0, -3.14f, 0);
            Game.PlayGame<T>();
            Frames(100);
        }

        static FieldInfo Find(object target, string name)
        {
            FieldInfo field = null;
            for (Type type = target as Type ?? target.GetType(); field == null && type != null; type = type.BaseType)
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return field;
        }

        /// <summary>A private field of an object, or a static one of a type.</summary>
        public static T Field<T>(object target, string name)
        {
            return (T)Find(target, name).GetValue(target is Type ? null : target);
        }

        public static void SetField(object target, string name, object value)
        {
            Find(target, name).SetValue(target, value);
        }

        public void Dispose()
        {
            work.CompleteAdding();
        }
    }

    /// <summary>Vectors closer than the given distance count as equal.</summary>
    public class Near : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        readonly float within;
        public Near(float within) { this.within = within; }
        public bool Equals(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < within; }
        public int GetHashCode(Vector3 v) { return 0; }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
