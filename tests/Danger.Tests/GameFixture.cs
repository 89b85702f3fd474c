using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Danger.Tests
{
    /// <summary>
    /// One Controller for all tests, created and stepped as Program.Main runs it, one frame at a
    /// time. Keys go into MonoGame's own key list that Keyboard.GetState() reads.
    /// </summary>
    public class GameFixture : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        public static readonly List<Keys> PressedKeys = (List<Keys>)typeof(Keyboard).GetField("_keys", Any).GetValue(null);

        public Controller Game;

        public GameFixture()
        {
            Game = new Controller();
            Game.IsFixedTimeStep = false;
            Game.InactiveSleepTime = TimeSpan.Zero;
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }

        public static T Get<T>(object Target, string Name)
        {
            Type type = Target.GetType();
            FieldInfo field = null;
            while (field == null && type != null)
            {
                field = type.GetField(Name, Any);
                type = type.BaseType;
            }
            return (T)field.GetValue(Target);
        }

        public T Get<T>(string Name)
        {
            return Get<T>(Game, Name);
        }

        public List<Module> Modules { get { return Get<List<Module>>("modules"); } }
        public List<Hittable> Hittables { get { return Get<List<Hittable>>("hittables"); } }
        public List<Projectile> Projectiles { get { return Get<List<Projectile>>("projectiles"); } }
        public List<Sprite> Sprites { get { return Get<List<Sprite>>("sprites"); } }

        public void Frames(int Count, bool Draw = false)
        {
            for (int i = 0; i < Count; i++)
            {
                if (!Draw) Game.SuppressDraw();
                Game.RunOneFrame();
            }
        }

        public void Hold(Keys Key, int Count)
        {
            PressedKeys.Add(Key);
            try
            {
                Frames(Count);
            }
            finally
            {
                PressedKeys.Remove(Key);
            }
        }

        /// <summary>
        /// One frame with the key down, then one with it up, so the next press is a new edge.
        /// </summary>
        public void Press(Keys Key)
        {
            Hold(Key, 1);
            Frames(1);
        }

        /// <summary>
        /// Lets a run end by itself (no input, so the parts decay) and waits for the panel to return.
        /// </summary>
        public void EndRun()
        {
            for (int i = 0; i < 20000 && Get<bool>("isStarted"); i++) Frames(1);
        }

        /// <summary>
        /// Ends the run, clears the summary and lets the music fade back, leaving the title as a
        /// first start shows it.
        /// </summary>
        public void ToTitle()
        {
            if (Get<bool>("isPaused")) Press(Keys.Space);
            EndRun();
            if (Controller.timeSurvived != 0) Press(Keys.Space);
            Frames(300);
        }

        /// <summary>
        /// Launches a new run with spawns seeded; the run has had its first frame.
        /// </summary>
        public void Launch(int Seed = 1)
        {
            ToTitle();
            Controller.random = new Random(Seed);
            Press(Keys.Space);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
