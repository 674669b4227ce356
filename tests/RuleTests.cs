/*
 * Tests pixel collision on small hand-built texel grids, and AnimatedTexture frame stepping inside
 * a running game.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Cave.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Builds a grid as wide as the colors given and two rows tall, with each column filled
        /// with one color.
        /// </summary>
        private static Color[,] Texels(params Color[] columns)
        {
            var texels = new Color[columns.Length, 2];
            for (int x = 0; x < columns.Length; x++)
                texels[x, 0] = texels[x, 1] = columns[x];
            return texels;
        }

        [Fact]
        public void TexturesCollideGivesTheScreenPointOfTheFirstOpaqueOverlap()
        {
            var opaque = Texels(Color.White, Color.White);
            var leftClear = Texels(Color.Transparent, Color.White);
            var at = Matrix.CreateTranslation(10, 20, 0);

            // Textures placed at x 10 and x 11 overlap only in column 11, which is opaque in both,
            // so the first hit is at (11, 20).
            Assert.Equal(new Vector2(11, 20),
                CollisionUtility.TexturesCollide(opaque, at, opaque, Matrix.CreateTranslation(11, 20, 0)));
            // Here that shared column is clear in the second texture, and (-1, -1) means no hit.
            Assert.Equal(new Vector2(-1, -1),
                CollisionUtility.TexturesCollide(opaque, at, leftClear, Matrix.CreateTranslation(11, 20, 0)));
            // At x 12 the textures only touch and share no texel.
            Assert.Equal(new Vector2(-1, -1),
                CollisionUtility.TexturesCollide(opaque, at, opaque, Matrix.CreateTranslation(12, 20, 0)));
        }

        [Fact]
        public void AnimatedTextureStepsOneFrameACallAndWraps()
        {
            TestCave.Play(g =>
            {
                var texture = new AnimatedTexture(Vector2.Zero, 0, 1, 1);
                texture.Load(g.Content, "images/background_cavewall", 4, 8);
                Func<float, int> step = elapsed =>
                {
                    texture.UpdateFrame(elapsed);
                    return TestCave.Field<int>(texture, "frame");
                };

                // Each call advances exactly one frame whatever the elapsed time, wrapping from 3
                // back to 0.
                Assert.Equal(1, step(0.3f));
                Assert.Equal(2, step(0));
                Assert.Equal(3, step(0.1f));
                Assert.Equal(0, step(0.125f));

                texture.Pause();
                Assert.Equal(0, step(1));
                texture.Play();
                Assert.Equal(1, step(0.2f));
                // Stop reads as paused and resets to frame 0, so Play starts stepping again from
                // there.
                texture.Stop();
                Assert.True(texture.IsPaused);
                Assert.Equal(0, step(1));
                texture.Play();
                Assert.Equal(1, step(0.2f));
            });
        }
    }
}
