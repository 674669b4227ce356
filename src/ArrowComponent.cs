/*
 * Flies one arrow under simple gravity: each update adds a small downward step to its velocity,
 * moves it, and points the sprite along that velocity. The launcher sets position, angle and
 * direction after Initialize. The pivot and colour grid made in LoadContent let Cave rebuild the
 * arrow's screen transform for collision tests.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Cave
{
    public class ArrowComponent : DrawableGameComponent
    {
        private const float ARROW_POWER = 10f;

        private SpriteBatch spriteBatch;
        private Texture2D arrowTexture;

        public Vector2 arrowPosition { get; set; }
        public Vector2 arrowDirection { get; set; }
        public float arrowAngle { get; set; }
        public Vector2 arrowPivotPoint { get; set; }
        public Color[,] arrowColorArray { get; set; }
        public int combo { get; set; }

        public ArrowComponent(Game game, SpriteBatch spriteBatch) : base(game)
        {
            this.spriteBatch = spriteBatch;
            combo = 1;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            arrowTexture = Game.Content.Load<Texture2D>("images/hunter_arrow");
            arrowColorArray = CollisionUtility.TextureTo2DArray(arrowTexture);

            // The pivot is the bottom centre of the texture: the point placed at arrowPosition and
            // the point the sprite rotates around.
            arrowPivotPoint = new Vector2(arrowTexture.Width / 2, arrowTexture.Height);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            Vector2 arrowGravity = new Vector2(0, 1);
            // Gravity (0,1) divided by 10 adds 0.1 to the downward speed each update.
            arrowDirection += arrowGravity / ARROW_POWER;
            arrowPosition += arrowDirection;

            // Atan2(x, -y) undoes the launch rotation of (0,-1): a direction of (10,0) gives pi/2,
            // which matches a bow angle of pi/2.
            arrowAngle = (float)Math.Atan2(arrowDirection.X, -arrowDirection.Y);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Draw(
                arrowTexture,
                arrowPosition,
                null,
                Color.White,
                arrowAngle, 
                arrowPivotPoint,
                1,
                SpriteEffects.None,
                1);

            base.Draw(gameTime);
        }

        public void Destroy()
        {
            // The texture is owned by the content manager, so it is only dereferenced here, not
            // disposed.
            spriteBatch = null;
            arrowTexture = null;
        }

        public float ArrowPower
        {
            get { return ARROW_POWER; }
        }
    }
}
