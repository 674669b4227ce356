/*
 * Simulates and draws short-lived explosion particles. AddExplosion appends particles that all
 * start at one point and head outward in random directions. Each Update recomputes every live
 * particle from its age alone and drops those older than their max age. DrawExplosions renders the
 * survivors in one additive-blended batch under a transform the caller supplies. Particle times
 * are in milliseconds of total game time, so maxAge is in milliseconds too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cave
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class ParticleComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        private SpriteBatch spriteBatch;
        private List<ParticleData> particleList = new List<ParticleData>();
        private Random randomizer = new Random();

        Texture2D explosionTexture;
        /// <summary>
        /// Per-pixel colors of the explosion texture, filled once at load.
        /// </summary>
        Color[,] explosionColorArray;
        Vector2 explosionOrigin;
        
        
        public ParticleComponent(Game game, SpriteBatch spriteBatch)
            : base(game)
        {
            this.spriteBatch = spriteBatch;
        }


        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            explosionTexture = Game.Content.Load<Texture2D>("images/effects_explosion");
            explosionColorArray = CollisionUtility.TextureTo2DArray(explosionTexture);

            explosionOrigin = new Vector2(explosionTexture.Width / 2, explosionTexture.Height / 2);

            base.LoadContent();
        }

        public void AddExplosion(Vector2 explosionPos, int numberOfParticles, float size, float maxAge, GameTime gameTime)
        {
            for (int i = 0; i < numberOfParticles; i++)
            {
                AddExplosionParticle(explosionPos, size, maxAge, gameTime);
            }
        }

        /// <summary>
        /// Picks a random distance in [0, explosionSize) and a random whole-degree angle, then
        /// rotates the distance into a displacement. Direction is set to twice that displacement
        /// and Accelaration to its negative. With that pair, the motion in UpdateParticles slows to
        /// rest at exactly the displacement when the particle's life ends. For example, a distance
        /// of 6 gives Direction length 12 and a final offset of 0.5 * -12 + 12 = 6.
        /// </summary>
        private void AddExplosionParticle(Vector2 explosionPos, float explosionSize, float maxAge, GameTime gameTime)
        {
            ParticleData p = new ParticleData();

            p.OrginalPosition = explosionPos;
            p.Position = p.OrginalPosition;
            p.BirthTime = (float) gameTime.TotalGameTime.TotalMilliseconds;
            p.MaxAge = maxAge;
            // Matches what UpdateParticles computes at distance 0: (50 + 0) / 200.
            p.Scaling = 0.25f;
            p.ModColor = Color.White;

            float particleDistance = (float) randomizer.NextDouble() * explosionSize;
            Vector2 displacement = new Vector2(particleDistance, 0);

            float angle = MathHelper.ToRadians(randomizer.Next(360));
            displacement = Vector2.Transform(displacement, Matrix.CreateRotationZ(angle));

            p.Direction = displacement * 2.0f;
            p.Accelaration = -p.Direction;

            particleList.Add(p);
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            UpdateParticles(gameTime);

            base.Update(gameTime);
        }

        private void UpdateParticles(GameTime gameTime)
        {
            float now = (float)gameTime.TotalGameTime.TotalMilliseconds;

            // Iterates from the end so RemoveAt never shifts a particle that is still to be
            // visited.
            for (int i = particleList.Count - 1; i >= 0; i--)
            {
                ParticleData particle = particleList[i];

                // how long has the particle been alive
                // age = now - birthtime
                float age = now - particle.BirthTime;

                // if age > maxage, remove from list
                if (age > particle.MaxAge)
                {
                    particleList.RemoveAt(i);
                }
                else
                {
                    // else
                    // normalized age = age/maxage (0.0f through 1.0f)
                    float normalizedAge = age / particle.MaxAge;

                    // position = 0.5*Accel*norm**2 + direct * normAge + origPos
                    particle.Position = 0.5f * particle.Accelaration * normalizedAge * normalizedAge +
                        particle.Direction * normalizedAge + particle.OrginalPosition;

                    // opacity = 1 - normalized age
                    float opacity = 1 - normalizedAge;
                    // Opacity falls linearly from 1 at birth to 0 at maxAge. All four channels
                    // scale together, so under additive blending the particle adds less light as
                    // it ages.
                    particle.ModColor = new Color(new Vector4(opacity, opacity, opacity, opacity));

                    // scale = (50 + distance(position - origpos)) / 200
                    Vector2 directionFromOrigin = particle.Position - particle.OrginalPosition;
                    float distanceFromOrigin = directionFromOrigin.Length();

                    // Size grows with distance travelled: 0.25 at the start and 0.3 at 10 pixels
                    // out.
                    particle.Scaling = (50 + distanceFromOrigin) / 200;

                    // ParticleData is a struct, so the edited copy must be written back into the
                    // list or the changes are lost.
                    particleList[i] = particle;
                }
            }
        }

        public void DrawExplosions(GameTime gameTime, Matrix globalTransformation)
        {
            // Begins and ends its own batch, so it must be called while the shared SpriteBatch is
            // not already begun.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, globalTransformation);

            for (int i = 0; i < particleList.Count; i++)
            {
                ParticleData particle = particleList[i];

                explosionOrigin = new Vector2(256, 256);


                // The rotation argument is the particle's list index, so each particle is drawn at
                // a different angle.
                spriteBatch.Draw(explosionTexture, particle.Position, null, particle.ModColor,
                    i, explosionOrigin, particle.Scaling, SpriteEffects.None, 1.0f);
            }

            spriteBatch.End();
        }
    }
}
