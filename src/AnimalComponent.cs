/*
 * Runs one animal that starts at the right edge at a random height and moves left by a fixed
 * random number of pixels each update while playing its AnimatedTexture. LoadContent picks the
 * sprite and turns its first frame into a colour grid that Cave uses for pixel collisions. Update
 * moves the animal and rebuilds a hit rectangle around its position, which Cave reads to tell when
 * the animal has left the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Cave
{
    public class AnimalComponent : DrawableGameComponent
    {
        private const int Frames = 4;
        private const int FramesPerSec = 8;

        private string[] animals = { "animal_bison", "animal_deer", "animal_ox" };

        private SpriteBatch spriteBatch;
        private GraphicsDevice device;
        private AnimatedTexture animalTexture;
        private Vector2 position;
        private int movementSpeed;
        private int minMovementSpeed = 4;
        private int maxMovementSpeed = 8;
        /// <summary>
        /// Keeps the random start height at least this far above the bottom: with a 600-pixel
        /// viewport the start Y falls between 0 and 399.
        /// </summary>
        private int bufferSpace = 200;
        private Viewport viewport;
        private Random randomizer = new Random();

        public RenderTarget2D animalRender { get; set; }
        public Color[,] animalColorArray { get; set; }
        public Rectangle rectangle { get; set; }

        public AnimalComponent(Game game, SpriteBatch spriteBatch, GraphicsDevice device)
            : base(game)
        {
            this.spriteBatch = spriteBatch;
            this.device = device;

            rectangle = new Rectangle();

            position.X = Game.GraphicsDevice.Viewport.Width;
            position.Y = randomizer.Next(Game.GraphicsDevice.Viewport.Height - bufferSpace);
            
            animalTexture = new AnimatedTexture(Vector2.Zero, 0, 1, 1);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            viewport = Game.GraphicsDevice.Viewport;

            // GetLength(0) is 3 here, so Next returns 0, 1 or 2 and each sprite is equally likely.
            string selectAnimal = animals[randomizer.Next(animals.GetLength(0))];
            
            animalTexture.Load(Game.Content, "images/" + selectAnimal, Frames, FramesPerSec);

            // create a copy of animal's animation
            Rectangle sourceRectangle = new Rectangle(animalTexture.Width * 0,
                0, 
                animalTexture.Width, 
                animalTexture.Height);
            
            // Only frame 0 of the sheet is copied, so collisions always use the first frame's
            // shape, whatever frame is on screen; this render target belongs to the animal and is
            // disposed in Destroy.
            animalRender = CollisionUtility.CopyTexture2D(device, animalTexture.Texture, sourceRectangle);
            animalColorArray = CollisionUtility.TextureTo2DArray(animalRender);

            // Next(4) yields 0 to 3, so the speed is 4 to 7 pixels per update and never reaches
            // maxMovementSpeed.
            movementSpeed = randomizer.Next(maxMovementSpeed - minMovementSpeed) + minMovementSpeed;

            base.LoadContent();
        }
        
        public override void Update(GameTime gameTime)
        {
            animalTexture.Play();

            float elapsedTimeInSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            animalTexture.UpdateFrame(elapsedTimeInSeconds);

            position.X -= movementSpeed;

            // [collision hit box/detection] set rectangle based on texture size and position
            Vector2 adjustedRectanglePosition = position - new Vector2(
                animalTexture.Width / 2,
                animalTexture.Height / 2);

            // The rectangle is centred on position: a 100 by 60 frame at (500, 300) gives a
            // rectangle whose top-left corner is at (450, 270).
            rectangle = new Rectangle(
                (int)adjustedRectanglePosition.X,
                (int)adjustedRectanglePosition.Y,
                animalTexture.Width,
                animalTexture.Height);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            animalTexture.DrawFrame(spriteBatch, position);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Destroy nulls animalTexture, so Draw must not run afterwards, and Cave removes the
        /// animal from Components before calling it.
        /// </summary>
        public void Destroy()
        {
            animalTexture.Stop();
            animalRender.Dispose();

            spriteBatch = null;
            animalTexture = null;
        }

        public Vector2 Position
        {
            get { return position; }
        }
    }
}
