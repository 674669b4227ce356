using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cave.Tests
{
    /// <summary>
    /// Runs the real game in Game.Run's loop and hands control to a script between frames; the
    /// script presses keys through xdotool and reads the game's Components. Each update is
    /// 1/60 s of game time, or 1 s while SkipSeconds runs.
    /// </summary>
    public class TestCave : Cave
    {
        // Games are kept, not disposed: a disposed or finalized game ends the test host.
        private static readonly List<TestCave> played = new List<TestCave>();

        private double timeScale = 1;
        public double Seconds;

        private readonly SemaphoreSlim scriptTurn = new SemaphoreSlim(0);
        private readonly SemaphoreSlim gameTurn = new SemaphoreSlim(0);
        // The script starts after the second update: the first one runs before the window shows,
        // and a game that exits there never returns from Run.
        private int framesLeft = 2;
        private bool scriptDone;
        private Exception failure;

        private TestCave()
        {
            IsFixedTimeStep = false;
        }

        public static TestCave Play(Action<TestCave> script)
        {
            var game = new TestCave();
            played.Add(game);
            new Thread(() =>
            {
                game.scriptTurn.Wait();
                try
                {
                    script(game);
                }
                catch (Exception e)
                {
                    game.failure = e;
                }
                game.scriptDone = true;
                game.gameTurn.Release();
            }).Start();
            game.Run();
            if (game.failure != null)
                ExceptionDispatchInfo.Throw(game.failure);
            return game;
        }

        protected override void Update(GameTime gameTime)
        {
            var step = TimeSpan.FromSeconds(timeScale / 60);
            Seconds += step.TotalSeconds;
            base.Update(new GameTime(TimeSpan.FromSeconds(Seconds), step));
            if (--framesLeft > 0)
                return;
            scriptTurn.Release();
            gameTurn.Wait();
            if (scriptDone)
                Exit();
        }

        public void Frames(int count)
        {
            framesLeft = count;
            gameTurn.Release();
            scriptTurn.Wait();
        }

        public void SkipSeconds(int seconds)
        {
            timeScale = 60;
            Frames(seconds);
            timeScale = 1;
        }

        /// <summary>Runs frames until the condition holds, failing after a limit.</summary>
        public void Until(Func<bool> condition, string what)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < 1000, what);
                Frames(1);
            }
        }

        public void Key(string action, Keys key)
        {
            Process.Start("xdotool", action + " " + (key == Keys.Space ? "space" : key.ToString())).WaitForExit();
            Until(() => Keyboard.GetState().IsKeyDown(key) == (action == "keydown"), action + " " + key);
        }

        public T[] All<T>()
        {
            return Components.OfType<T>().ToArray();
        }

        public string Score
        {
            get { return All<TextComponent>().Single(t => t.text.StartsWith("Score")).text; }
        }

        public string Timer
        {
            get { return All<TextComponent>().Single(t => !t.text.StartsWith("Score")).text; }
        }

        public ArrowComponent Shoot()
        {
            var before = All<ArrowComponent>();
            Key("keydown", Keys.Space);
            Key("keyup", Keys.Space);
            return All<ArrowComponent>().Except(before).Single();
        }

        /// <summary>
        /// Puts the arrow upright into the middle of an animal as drawn that no other animal
        /// touches; the next frame's collision check meets it. Meanwhile the arrow waits above
        /// the screen.
        /// </summary>
        public AnimalComponent Aim(ArrowComponent arrow)
        {
            AnimalComponent target = null;
            Until(() =>
            {
                var animals = All<AnimalComponent>();
                target = animals.FirstOrDefault(a => ArrowSpot(a).X < 850 &&
                    !animals.Any(b => b != a && DrawnBox(b).Intersects(ArrowBox(a))));
                arrow.arrowDirection = Vector2.Zero;
                arrow.arrowAngle = 0;
                arrow.arrowPosition = target == null ? new Vector2(450, -1000) : ArrowSpot(target);
                return target != null;
            }, "no animal to aim at");
            return target;
        }

        private static Vector2 ArrowSpot(AnimalComponent animal)
        {
            return animal.Position + new Vector2(animal.rectangle.Width * 0.5f, animal.rectangle.Height / 2 + 20);
        }

        private static Rectangle ArrowBox(AnimalComponent animal)
        {
            var spot = ArrowSpot(animal);
            return new Rectangle((int)spot.X - 10, (int)spot.Y - 50, 20, 60);
        }

        private static Rectangle DrawnBox(AnimalComponent animal)
        {
            return new Rectangle((int)animal.Position.X, (int)animal.Position.Y,
                animal.rectangle.Width, animal.rectangle.Height);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
