/*
 * Draws the player's hunter as a body sprite plus a bow that rotates around a pivot, and moves
 * both from keyboard input on each update. LoadContent places the body on the bottom edge of the
 * viewport and derives the bow's position from it. ProcessKeyboard then shifts the body and bow by
 * the same amount, so their offset stays fixed, and rebuilds the body rectangle that Draw uses.
 * Draw makes SpriteBatch calls without Begin or End, so the caller must already have begun the
 * shared batch.
 */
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
    public class HunterComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Movement is per update call, not per second, so on-screen speed follows the update rate.
        /// </summary>
        const int moveSpeed = 3; // pixels per update

        /// <summary>
        /// The game passes in this shared batch; this component draws through it but never begins
        /// or ends it.
        /// </summary>
        SpriteBatch spriteBatch;
        
        Texture2D hunterBodyTexture;
        Vector2 bodyPosition;

        Texture2D hunterBowTexture;
        public Vector2 bowPosition;
        /// <summary>
        /// Texture-space point the bow rotates around. It is passed to SpriteBatch.Draw as the
        /// origin, so bowPosition is where this point lands on screen.
        /// </summary>
        Vector2 bowPivotPoint;

        public Rectangle hunterBodyRectangle { get; set; }
        public Rectangle hunterBowRectangle { get; set; }

        public float bowAngle { get; set; }

        public HunterComponent(Game game, SpriteBatch spriteBatch)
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
            hunterBodyTexture = Game.Content.Load<Texture2D>("images/hunter_body");
            hunterBowTexture = Game.Content.Load<Texture2D>("images/hunter_bow");

            // X is twice the body width from the left edge, and Y puts the body's bottom flush
            // with the viewport's bottom.
            bodyPosition = new Vector2(hunterBodyTexture.Width * 2,
                Game.GraphicsDevice.Viewport.Height - hunterBodyTexture.Height);

            hunterBodyRectangle = new Rectangle((int)bodyPosition.X, (int)bodyPosition.Y,
                hunterBodyTexture.Width, hunterBodyTexture.Height);

            bowAngle = MathHelper.ToRadians(45);
            bowPivotPoint = new Vector2(29, 29);
            // The bow sits at a fixed offset of (7, 20) from the body's top-left corner, and
            // ProcessKeyboard keeps that offset.
            bowPosition = new Vector2(bodyPosition.X + 7, bodyPosition.Y + 20);

            hunterBowRectangle = new Rectangle((int)bowPosition.X, (int)bowPosition.Y,
                hunterBowTexture.Width, hunterBowTexture.Height);

            base.LoadContent();
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            ProcessKeyboard();

            base.Update(gameTime);
        }

        private void ProcessKeyboard()
        {
            // Up lowers bowAngle and Down raises it by 0.01 rad per update while it is inside
            // 0..90 degrees. The bound is checked before the step, so the angle can pass a bound
            // by less than one step; for example, 0.005 becomes -0.005. Left moves while X > 0,
            // and Right only while X is under half the viewport width, so X can end up to 2 pixels
            // past either bound.
            KeyboardState keybState = Keyboard.GetState();

            // Rotate the bow angle
            if (keybState.IsKeyDown(Keys.Up) && bowAngle > 0)
                bowAngle -= 0.01f;
            else if (keybState.IsKeyDown(Keys.Down) && bowAngle < MathHelper.ToRadians(90))
                bowAngle += 0.01f;

            // Move the body position
            if (keybState.IsKeyDown(Keys.Left) && bodyPosition.X > 0)
            {
                bodyPosition.X -= moveSpeed;
                bowPosition.X -= moveSpeed;

                // The body rectangle is rebuilt from the new position because Draw renders the
                // body into this rectangle, not at bodyPosition.
                hunterBodyRectangle = new Rectangle((int)bodyPosition.X, (int)bodyPosition.Y,
                    hunterBodyTexture.Width, hunterBodyTexture.Height);
            }
            else if (keybState.IsKeyDown(Keys.Right))
            {
                if (bodyPosition.X < Game.GraphicsDevice.Viewport.Width / 2)
                {
                    bodyPosition.X += moveSpeed;
                    bowPosition.X += moveSpeed;

                    hunterBodyRectangle = new Rectangle((int)bodyPosition.X, (int)bodyPosition.Y,
                        hunterBodyTexture.Width, hunterBodyTexture.Height);
                }
            }
        }



        public override void Draw(GameTime gameTime)
        {
            // The body rectangle has the texture's own size, so the body is drawn unscaled.
            spriteBatch.Draw(hunterBodyTexture, hunterBodyRectangle,
                Color.White);
            // The bow is drawn at full scale, rotated by bowAngle around bowPivotPoint, at layer
            // depth 1.
            spriteBatch.Draw(hunterBowTexture, bowPosition, null, Color.White, bowAngle,
                bowPivotPoint, 1.0f, SpriteEffects.None, 1f);

            base.Draw(gameTime);
        }

        public Vector2 BodyPosition
        {
            get { return bodyPosition; }
        }

        public Vector2 BowPosition
        {
            get { return bowPosition; }
        }
    }
}
