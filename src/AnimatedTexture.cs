using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cave
{
    /// <summary>
    /// Plays a horizontal strip of equal-width frames that fill the texture's full height.
    /// </summary>
    public class AnimatedTexture
    {
        //Texture through which DrawFrame draws
        private Texture2D myTexture;

        //Angle to draw texture - could be animated also
        public float rotation;

        //draw scale for each individual frame
        public float scale;

        //depth of animated sprite layer
        public float depth;

        //origin of animated sprite
        public Vector2 origin;

        //number of frames to split the image up into
        private int framecount;

        //current frame being drawn
        private int frame;

        //Length of time each frame is shown.  Done as fraction:  1 frame/time units
        private float timePerFrame;

        //Variable for tracking time
        private float totalTimeElapsed;

        //used to pause or restart animations
        private bool paused;

        public AnimatedTexture(Vector2 origin, float rotation, float scale, float depth)
        {
            this.origin = origin;
            this.rotation = rotation;
            this.scale = scale;
            this.depth = depth;
        }

        /// <summary>
        /// Load the animated sprite from a spritemap with the given
        /// number of frames and frame rate
        /// </summary>
        /// <param name="content">Content pipeline to load asset with</param>
        /// <param name="asset">path to asset</param>
        /// <param name="frameCount">number of frames in the spritemap</param>
        /// <param name="framesPerSec">frames shown per second</param>
        public void Load(ContentManager content, string asset, int frameCount, int framesPerSec)
        {
            myTexture = content.Load<Texture2D>(asset);
            framecount = frameCount;
            // Time per frame is in seconds, so 8 frames per second gives 0.125. A framesPerSec of
            // 0 gives infinity, and the frame then never advances.
            timePerFrame = (float)1 / framesPerSec;
            frame = 0;
            totalTimeElapsed = 0;
            // Loading restarts at frame 0 and clears any pause.
            paused = false;
        }

        /// <summary>
        /// Advances the animation frame.
        /// </summary>
        /// <param name="elapsed">time in seconds since the last update</param>
        public void UpdateFrame(float elapsed)
        {
            if (paused) { return; }
            totalTimeElapsed += elapsed;
            // Advances at most one frame per call and carries the remainder forward. With 0.125
            // per frame, an elapsed time of 0.3 moves one frame and leaves 0.175, so the next call
            // advances again.
            if (totalTimeElapsed > timePerFrame)
            {
                frame++;
                //keep the frame within bounds of spritemap
                frame %= framecount;
                totalTimeElapsed -= timePerFrame;
            }
        }

        /// <summary>
        /// Draw for the animated sprite.  Uses current frame with texture.
        /// </summary>
        /// <param name="batch">Used to draw sprite</param>
        /// <param name="screenPos">location to draw</param>
        public void DrawFrame(SpriteBatch batch, Vector2 screenPos)
        {
            DrawFrame(batch, frame, screenPos);
        }

        /// <summary>
        /// Draw the sprite from a given animation frame from spritemap.
        /// </summary>
        /// <param name="batch">Used to draw sprite</param>
        /// <param name="frame">Animation frame to draw</param>
        /// <param name="screenPos">location to be drawn</param>
        public void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos)
        {
            // Integer division: 100 pixels over 3 frames gives 33, leaving the last column unused.
            // frame is used as given and should be in 0..framecount-1.
            int FrameWidth = myTexture.Width / framecount;
            Rectangle sourcerect = new Rectangle(FrameWidth * frame, 0, FrameWidth, myTexture.Height);
            batch.Draw(myTexture, screenPos, sourcerect, Color.White, rotation, origin, scale, SpriteEffects.None, depth);
        }

        //Gets whether or not the animation is currently paused

        public bool IsPaused
        {
            get { return paused; }
        }

        /// <summary>
        /// Resets the animation to its first frame.
        /// </summary>
        public void Reset()
        {
            // Leaves the paused state as it is.
            frame = 0;
            totalTimeElapsed = 0;
        }

        /// <summary>
        /// Stops the animation from playing and resets it to its first frame
        /// </summary>
        public void Stop()
        {
            // After Stop, Play resumes from the first frame.
            Pause();
            Reset();
        }

        /// <summary>
        /// Plays the animation. Different than Draw as it does not display the animation
        /// but changes its current status.
        /// </summary>
        public void Play()
        {
            paused = false;
        }

        /// <summary>
        /// Pauses the animation.
        /// </summary>
        public void Pause()
        {
            paused = true;
        }

        /// <summary>
        /// Width of a single animation frame
        /// </summary>
        public int Width
        {
            get { return myTexture.Width / framecount; }
        }

        public int Height
        {
            get { return myTexture.Height; }
        }

        /// <summary>
        /// The image representing the collection of images used for animation
        /// </summary>
        public Texture2D Texture
        {
            get { return myTexture; }
        }
    }
}
