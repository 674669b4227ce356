/*
 * Runs a timed hunting round: animals walk in from the right, the player fires arrows with Space,
 * and pixel-accurate hits score points with a combo that rises per arrow. While time remains,
 * Update calls its steps in a fixed order: milestones, input, clock and UI, collisions, spawning,
 * then removal of off-screen animals and arrows. The animals and arrows lists mirror their entries
 * in Components, so every addition and removal touches both. Draw opens one scaled sprite batch
 * that the background, the popups and the components that draw through it all share.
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
    public class Cave : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Caps the arrows in flight; no new arrow can be fired until one is removed off-screen.
        /// </summary>
        private const int MAX_ARROWS = 3;
        private const float FRENZY_MODE_SPEED = 0.2f;

        private GraphicsDeviceManager graphics;
        private GraphicsDevice device;
        private SpriteBatch spriteBatch;
        private Texture2D backgroundTexture;

        private int screenWidth;
        private int screenHeight;

        private bool arrowReady = true;
        private List<ArrowComponent> arrows = new List<ArrowComponent>();

        private List<AnimalComponent> animals = new List<AnimalComponent>();
        /// <summary>
        /// Spawn interval in seconds; frenzy lowers it to FRENZY_MODE_SPEED, which triples the
        /// spawn rate (0.6 s down to 0.2 s).
        /// </summary>
        private float secondsBetweenSpawns = .6f;
        private double elapsedTimeInSeconds;
        private double timeLeft = 60;

        private bool frenzyMode = false;

        private ParticleComponent particleCreator;

        private HunterComponent hunter;
        private int playerScore = 0;
        private TextComponent scoreDisplay;
        private TextPopupComponent scorePopupCreator;

        private bool gameOver = false;
        private TextComponent timerDisplay;
        
        private SoundController soundController;

        public Cave()
        {
            graphics = new GraphicsDeviceManager(this);

            Content.RootDirectory = "Content";
        }


        protected override void Initialize()
        {
            // The size is applied before base.Initialize, which runs LoadContent, so the device
            // already has these dimensions when LoadContent hands it to ScreenManager.
            graphics.PreferredBackBufferWidth = 900;
            graphics.PreferredBackBufferHeight = 600;
            graphics.IsFullScreen = false;

            graphics.ApplyChanges();

            Window.Title = "Cave";

            base.Initialize();
        }

        protected override void LoadContent()
        {

            spriteBatch = new SpriteBatch(GraphicsDevice);
            device = graphics.GraphicsDevice;

            ScreenManager.Instance.SetScreenDimensions(device);

            screenWidth = ScreenManager.Instance.screenWidth;
            screenHeight = ScreenManager.Instance.screenHeight;

            backgroundTexture = Content.Load<Texture2D>("images/background_cavewall");

            // Each component is initialized, which loads its content, before it is added; the HUD
            // positions and colours are set afterwards because LoadContent only loads the font.
            hunter = new HunterComponent(this, spriteBatch);
            hunter.Initialize();
            Components.Add(hunter);

            particleCreator = new ParticleComponent(this, spriteBatch);
            particleCreator.Initialize();
            Components.Add(particleCreator);

            scoreDisplay = new TextComponent(this, spriteBatch, TextComponent.SMALL_FONT);
            scoreDisplay.Initialize();
            scoreDisplay.position = new Vector2(20, 20);
            scoreDisplay.color = Color.White;
            Components.Add(scoreDisplay);

            scorePopupCreator = new TextPopupComponent(this, spriteBatch);
            scorePopupCreator.Initialize();
            Components.Add(scorePopupCreator);

            timerDisplay = new TextComponent(this, spriteBatch, TextComponent.SMALL_FONT);
            timerDisplay.Initialize();
            timerDisplay.position = new Vector2(screenWidth / 2, 20);
            timerDisplay.color = Color.White;
            Components.Add(timerDisplay);

            soundController = new SoundController(this);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                this.Exit();
            }

            // Once timeLeft reaches zero these steps stop, but base.Update still updates the
            // registered components, so animals, arrows and popups keep moving.
            if (timeLeft > 0)
            {
                CheckTimeMilestones(gameTime);
                ProcessKeyboard();
                UpdateUI(gameTime);
                CheckCollisions(gameTime);
                SpawnAnimal(gameTime);
                CheckAnimalsOffscreen();
                CheckArrowsOffscreen();
            }
            
            base.Update(gameTime);
        }

        private void CheckTimeMilestones(GameTime gameTime)
        {
            // The else-if can only run once frenzy has begun, so frenzy at 30 seconds always comes
            // first; game over fires at 1 second because none of these checks run once time
            // reaches zero.
            if (!frenzyMode && timeLeft <= 30)
            {
                frenzyMode = true;
                secondsBetweenSpawns = FRENZY_MODE_SPEED;

                soundController.Play("sound_stampede");

                Vector2 position = new Vector2(screenWidth / 5, screenHeight / 2);
                scorePopupCreator.AddTextPopup(TextComponent.LARGE_FONT, position, Color.Red, "FRENZY MODE!!!", 2000, 1, gameTime);
            }
            else if (!gameOver && timeLeft <= 1)
            {
                gameOver = true;

                Vector2 position = new Vector2(screenWidth / 4, screenHeight / 2);
                scorePopupCreator.AddTextPopup(TextComponent.LARGE_FONT, position, Color.Red, "GAME OVER!!!", 2000, 1, gameTime);
            }
        }

        private void ProcessKeyboard()
        {
            KeyboardState keyboardState = Keyboard.GetState();

            // arrowReady allows one arrow per press: it is cleared on firing and set again only
            // when Space is up, so holding the key does not repeat.
            if (arrowReady && arrows.Count < MAX_ARROWS && keyboardState.IsKeyDown(Keys.Space))
            {
                if (frenzyMode)
                {
                    soundController.Play("sound_flamearrow");
                }
                else
                {
                    soundController.Play("sound_arrow");
                }
                
                arrowReady = false;

                ArrowComponent newArrow = new ArrowComponent(this, spriteBatch);
                newArrow.Initialize();
                newArrow.arrowPosition = hunter.BowPosition;
                newArrow.arrowAngle = hunter.bowAngle;

                // Rotating straight up (0,-1) by the bow angle and scaling by 10 gives the launch
                // velocity: an angle of pi/2 gives (10,0), straight right.
                Vector2 baseDirection = new Vector2(0, -1);
                Matrix rotationMatrix = Matrix.CreateRotationZ(newArrow.arrowAngle);
                newArrow.arrowDirection = Vector2.Transform(baseDirection, rotationMatrix) * newArrow.ArrowPower;

                arrows.Add(newArrow);
                Components.Add(newArrow);
            }

            if (keyboardState.IsKeyUp(Keys.Space))
            {
                arrowReady = true;
            }
        }

        private void UpdateUI(GameTime gameTime) 
        {
            scoreDisplay.text = "Score: " + playerScore;

            // The clock uses real elapsed time and is shown truncated, so 29.7 seconds reads "29".
            timeLeft -= gameTime.ElapsedGameTime.TotalSeconds;
            timerDisplay.text = $"{(int)timeLeft}";
        }

        private void CheckCollisions(GameTime gameTime)
        {
            // Both loops run backwards so RemoveAt on animals skips no entry; the arrow is kept
            // after a hit, so one arrow can pass through several animals.
            for (int i = arrows.Count - 1; i >= 0; i--)
            {
                // Matches the SpriteBatch draw with the pivot as origin: move the pivot to the
                // origin, rotate by the arrow angle, then move to the arrow position, which maps
                // arrow texels to screen coordinates.
                Matrix arrowMatrix =
                    Matrix.CreateTranslation(-arrows[i].arrowPivotPoint.X, -arrows[i].arrowPivotPoint.Y, 0) *
                    Matrix.CreateRotationZ(arrows[i].arrowAngle) *
                    Matrix.CreateTranslation(arrows[i].arrowPosition.X, arrows[i].arrowPosition.Y, 0);

                for (int j = animals.Count - 1; j >= 0; j--)
                {
                    // The animal's grid is placed with its top-left corner at Position, with no
                    // rotation or centring.
                    Matrix animalMatrix =
                        Matrix.CreateTranslation(animals[j].Position.X, animals[j].Position.Y, 0);

                    Vector2 collisionPoint =
                        CollisionUtility.TexturesCollide(
                        animals[j].animalColorArray,
                        animalMatrix,
                        arrows[i].arrowColorArray,
                        arrowMatrix);
                    
                    // TexturesCollide returns (-1,-1) when no opaque pixels overlap; otherwise it
                    // returns the screen point of the hit.
                    if (collisionPoint.X > -1)
                    {
                        Components.Remove(animals[j]);
                        animals[j].Destroy();
                        animals.RemoveAt(j);

                        scorePopupCreator.AddTextPopup(
                            TextComponent.SMALL_FONT,
                            collisionPoint,
                            Color.Yellow,
                            $"+{arrows[i].combo}",
                            500,
                            2,
                            gameTime);

                        // The post-increment scores the current combo and then raises it, so one
                        // arrow's hits score 1, 2 and 3, 6 in total.
                        playerScore += arrows[i].combo++;

                        if (frenzyMode)
                        {
                            particleCreator.AddExplosion(collisionPoint, 10, 80, 2000, gameTime);
                            soundController.Play("sound_explosion");
                        }
                        else
                        {
                            soundController.Play("sound_animaldeath");
                        }
                    }
                }
            }
        }

        private void SpawnAnimal(GameTime gameTime)
        {
            elapsedTimeInSeconds += gameTime.ElapsedGameTime.TotalSeconds;

            // The timer resets to zero instead of subtracting the interval, so any overshoot is
            // lost; at 60 updates a second a 0.6 s interval spawns about every 36 updates.
            if (elapsedTimeInSeconds >= secondsBetweenSpawns)
            {
                AnimalComponent newAnimal = new AnimalComponent(this, spriteBatch, device);
                newAnimal.Initialize();
                animals.Add(newAnimal);
                Components.Add(newAnimal);

                DepthSort();

                elapsedTimeInSeconds = 0;
            }
        }

        private static int CompareAnimalPositions(AnimalComponent animal1, AnimalComponent animal2)
        {
            return animal1.Position.Y.CompareTo(animal2.Position.Y);
        }

        private void DepthSort()
        {
            // Animals are sorted by ascending Y and then removed and re-added, so the lower ones
            // come later in Components and, sharing the default draw order, are drawn over the
            // ones above them.
            animals.Sort(CompareAnimalPositions);

            for (int i = 0; i < animals.Count; i++)
            {
                Components.Remove(animals[i]);
                Components.Add(animals[i]);
            }
        }

        private void CheckAnimalsOffscreen()
        {
            for (int i = animals.Count - 1; i >= 0; i--)
            {
                // An animal is removed once it is a full hit-rectangle width past the left edge: a
                // 120-pixel-wide animal goes at X of -120 or less.
                if (animals[i].Position.X <= -animals[i].rectangle.Width)
                {
                    Components.Remove(animals[i]);
                    animals[i].Destroy();
                    animals.RemoveAt(i);
                }
            }
        }

        private void CheckArrowsOffscreen()
        {
            for (int i = arrows.Count - 1; i >= 0; i--)
            {
                // Only the right and bottom edges are checked; gravity keeps increasing the
                // downward speed, so an arrow shot upward still falls past the bottom and frees
                // its slot.
                if (arrows[i].arrowPosition.X >= screenWidth || arrows[i].arrowPosition.Y >= screenHeight)
                {
                    Components.Remove(arrows[i]);
                    arrows[i].Destroy();
                    arrows.RemoveAt(i);
                }
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // Every draw between Begin and End, including the components' Draw calls inside
            // base.Draw, is scaled by this matrix.
            var scaleMatrix = ScreenManager.Instance.ScaleToScreen();

            spriteBatch.Begin(
                    SpriteSortMode.Immediate,
                    BlendState.AlphaBlend, null, null, null, null,
                    scaleMatrix);

            Rectangle canvas = new Rectangle(0, 0, screenWidth, screenHeight);
            spriteBatch.Draw(backgroundTexture, canvas, Color.White);

            // With Immediate sorting, popups drawn here sit under anything the components draw
            // afterwards.
            scorePopupCreator.DrawTextPopup(gameTime);

            base.Draw(gameTime);

            spriteBatch.End();

            // Explosions are drawn after End and are given the same scale matrix.
            particleCreator.DrawExplosions(gameTime, scaleMatrix);
        }
    }
}
