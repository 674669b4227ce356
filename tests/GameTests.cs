/*
 * Tests that run the real game through TestCave.Play, with a script between frames that presses
 * keys and reads components. Each frame adds one Step of game time, or one second during
 * SkipSeconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Cave.Tests
{
    public class GameTests
    {
        /// <summary>
        /// One frame at normal speed; timing assertions allow this much error.
        /// </summary>
        private const double Step = 1 / 60.0;

        [Fact]
        public void StartShowsScoreAndCountdownFallingFrom60()
        {
            var timers = new List<string>();
            // The script first runs two updates in, so the countdown already reads 59; sixty
            // frames add one second.
            var game = TestCave.Play(g =>
            {
                Assert.Equal("Score: 0", g.Score);
                timers.Add(g.Timer);
                g.Frames(60);
                timers.Add(g.Timer);
            });
            Assert.Equal(new[] { "59", "58" }, timers);
            Assert.Equal("Cave", game.Window.Title);
            // These bounds are the edges that arrows and animals are tested against.
            Assert.Equal(new Rectangle(0, 0, 900, 600), game.GraphicsDevice.Viewport.Bounds);
        }

        [Fact]
        public void ArrowKeysAimTheBowAndWalkTheHunter()
        {
            TestCave.Play(g =>
            {
                var hunter = g.All<HunterComponent>().Single();
                // Key waits until the keyboard state shows the change, so every counted frame has
                // the key held.
                var hold = new Action<Keys, int>((key, frames) =>
                {
                    g.Key("keydown", key);
                    g.Frames(frames);
                    g.Key("keyup", key);
                });

                // Each hold reaches a limit: the angle stops near 0 and pi/2, and the hunter stops
                // near x 0 and 450.
                hold(Keys.Up, 100);
                Assert.InRange(hunter.bowAngle, -0.01f, 0);
                hold(Keys.Down, 180);
                Assert.InRange(hunter.bowAngle, MathHelper.PiOver2, MathHelper.PiOver2 + 0.01f);
                hold(Keys.Left, 40);
                Assert.InRange(hunter.BodyPosition.X, -2, 0);
                hold(Keys.Right, 200);
                Assert.InRange(hunter.BodyPosition.X, 450, 452);
            });
        }

        [Fact]
        public void SpaceShootsOneArrowAtATimeAtMostThreeUntilTheyLeave()
        {
            TestCave.Play(g =>
            {
                var hunter = g.All<HunterComponent>().Single();
                g.Key("keydown", Keys.Space);
                // Space fires once, within 11 pixels of the bow; holding it for ten frames fires
                // nothing more.
                var first = g.All<ArrowComponent>().Single();
                Assert.InRange(Vector2.Distance(first.arrowPosition, hunter.BowPosition), 0, 11);
                g.Frames(10);
                Assert.Single(g.All<ArrowComponent>());
                g.Key("keyup", Keys.Space);

                g.Key("keydown", Keys.Down);
                g.Frames(80);
                g.Key("keyup", Keys.Down);
                // A fourth press with three arrows in flight adds none.
                var second = g.Shoot();
                g.Shoot();
                g.Key("keydown", Keys.Space);
                Assert.Equal(3, g.All<ArrowComponent>().Length);
                g.Key("keyup", Keys.Space);

                // Until fails after 1000 frames if any arrow is still present.
                g.Until(() => g.All<ArrowComponent>().Length == 0, "arrows stay");
                Assert.True(first.arrowPosition.X >= 900, "first arrow leaves by the right");
                Assert.True(second.arrowPosition.Y >= 600 && second.arrowPosition.X < 900, "level arrow leaves by the bottom");
            });
        }

        [Fact]
        public void AnimalSpawnsAfterPointSixSecondsAtTheRightAndLeavesByTheLeft()
        {
            TestCave.Play(g =>
            {
                g.Until(() => g.All<AnimalComponent>().Any(), "no animal");
                // Until checks before each frame, so the spawn time is exact to one Step.
                Assert.InRange(g.Seconds, 0.6, 0.6 + Step);
                var animal = g.All<AnimalComponent>().Single();
                Assert.InRange(animal.Position.X, 893, 900);
                float x = animal.Position.X;
                g.Frames(1);
                Assert.True(animal.Position.X < x, "animal runs left");

                g.Until(() => !g.All<AnimalComponent>().Contains(animal), "animal never removed");
                Assert.True(animal.Position.X <= -animal.rectangle.Width);
            });
        }

        [Fact]
        public void ArrowHitsRemoveAnimalsAndScoreTheRisingCombo()
        {
            TestCave.Play(g =>
            {
                // Aim places the arrow upright inside an animal that no other animal overlaps, so
                // the next frame hits only that one.
                var arrow = g.Shoot();
                var first = g.Aim(arrow);
                g.Frames(1);
                Assert.DoesNotContain(first, g.All<AnimalComponent>());
                Assert.Equal(2, arrow.combo);

                var second = g.Aim(arrow);
                g.Frames(1);
                Assert.DoesNotContain(second, g.All<AnimalComponent>());
                Assert.Equal("Score: 1", g.Score);
                // The score is 1 after two hits and 3 only once the arrow is above the screen, so
                // some points are added after the hits.
                arrow.arrowPosition = new Vector2(450, -1000);
                g.Frames(1);
                Assert.Equal("Score: 3", g.Score);
            });
        }

        [Fact]
        public void FrenzyAtThirtySecondsSpawnsEveryPointTwoAndHitsExplode()
        {
            TestCave.Play(g =>
            {
                // Twenty-nine one-second frames bring the countdown to 30, where spawning still
                // runs every 0.6 s.
                g.SkipSeconds(29);
                Assert.Equal("30", g.Timer);
                Assert.InRange(SecondsToNextSpawn(g), 0.6, 0.6 + Step);

                g.Until(() => g.Timer == "29", "frenzy never came");
                // This first measurement starts mid-interval and is discarded.
                SecondsToNextSpawn(g);
                Assert.InRange(SecondsToNextSpawn(g), 0.2, 0.2 + Step);

                // The private list is taken by reflection before the hit; one exploding hit adds
                // 10 particles.
                var particles = TestCave.Field<List<ParticleData>>(g.All<ParticleComponent>().Single(), "particleList");
                var arrow = g.Shoot();
                g.Aim(arrow);
                Assert.Empty(particles);
                g.Frames(1);
                Assert.Equal(10, particles.Count);
            });
        }

        /// <summary>
        /// Snapshots the animals, runs frames until an unseen one appears and returns the game
        /// seconds that passed.
        /// </summary>
        private static double SecondsToNextSpawn(TestCave g)
        {
            var seen = new HashSet<AnimalComponent>(g.All<AnimalComponent>());
            double start = g.Seconds;
            g.Until(() => g.All<AnimalComponent>().Any(a => !seen.Contains(a)), "no spawn");
            return g.Seconds - start;
        }

        [Fact]
        public void AtZeroNothingSpawnsShootsOrHits()
        {
            TestCave.Play(g =>
            {
                g.SkipSeconds(59);
                // Fired with about a second left, the arrow is still present when the countdown
                // reaches zero.
                var arrow = g.Shoot();
                g.SkipSeconds(1);
                var animals = g.All<AnimalComponent>();

                // At zero the aimed arrow leaves its target alive, holding Space adds no arrow,
                // and no new animal spawns.
                var target = g.Aim(arrow);
                g.Key("keydown", Keys.Space);
                g.Frames(60);
                Assert.Contains(target, g.All<AnimalComponent>());
                Assert.Equal(new[] { arrow }, g.All<ArrowComponent>());
                Assert.Empty(g.All<AnimalComponent>().Except(animals));
                g.Key("keyup", Keys.Space);
            });
        }
    }
}
