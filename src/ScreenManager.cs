/*
 * A single shared instance stores the graphics device and the back-buffer size seen when
 * SetScreenDimensions runs. ScaleToScreen later compares the device's current back buffer against
 * that stored size. SetScreenDimensions must be called first, because ScaleToScreen reads the
 * stored device.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cave
{
    /// <summary>
    /// Records the screen size the game lays itself out in and scales it to the back buffer.
    /// </summary>
    public class ScreenManager
    {
        private static ScreenManager instance = new ScreenManager();

        private GraphicsDevice device;

        public int screenWidth { get; private set; }
        public int screenHeight { get; private set; }

        public static ScreenManager Instance
        {
            get { return instance; }
        }

        public void SetScreenDimensions(GraphicsDevice device)
        {
            this.device = device;
            screenWidth = device.PresentationParameters.BackBufferWidth;
            screenHeight = device.PresentationParameters.BackBufferHeight;
        }

        public Matrix ScaleToScreen()
        {
            // Example: a stored size of 900x600 and a current back buffer of 1800x1200 give a
            // scale of 2 on both axes, with z left at 1.
            return Matrix.CreateScale(
                (float)device.PresentationParameters.BackBufferWidth / screenWidth,
                (float)device.PresentationParameters.BackBufferHeight / screenHeight,
                1);
        }
    }
}
